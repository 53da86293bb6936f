// Stand-in for the Unity packages the game uses: uGUI (UnityEngine.UI), TextMeshPro, Cinemachine,
// the Input System, Unity.Collections; and small replacements for packages no registry serves:
// UniTask, the B83 GIF loader, the libwebp binding and the ZXing Unity binding (own code,
// decoding handed on to SkiaSharp, Debian's libwebp and ZXing.Net).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SkiaSharp;
using UnityEngine;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
    }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
    public class RawImage : Graphic
    {
        public Texture texture;
    }
    public class Slider : Behaviour
    {
        float current;
        public class SliderEvent : Events.UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1;
        public float value
        {
            get => current;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
    public class Scrollbar : Behaviour
    {
        public float value;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Behaviour
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) => this.text = text;
        }
        public List<OptionData> options = new List<OptionData>();
        public int value;
        public void ClearOptions() { options.Clear(); value = 0; }
        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData(t)));
        /// <summary>No caption is drawn here.</summary>
        public void RefreshShownValue() { }
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public int Priority = 10;
    }
    /// <summary>
    /// Left empty, so no camera is ever moved or blended toward the highest-priority virtual
    /// camera, which Cinemachine's brain does every frame.
    /// </summary>
    public class CinemachineBrain : Behaviour { }
}

namespace UnityEngine.InputSystem
{
    /// <summary>An action bound to one key path such as "&lt;Keyboard&gt;/escape".</summary>
    public class InputAction
    {
        static readonly List<InputAction> enabledActions = new List<InputAction>();
        readonly KeyCode key;
        bool enabled;
        public event Action<CallbackContext> performed;
        /// <summary>
        /// Carries no data, unlike the Input System's CallbackContext, which offers ReadValue, the
        /// phase and the triggering control.
        /// </summary>
        public struct CallbackContext { }

        public InputAction(string name = null, string binding = null)
        {
            var control = binding?.Split('/').Last() ?? "";
            // Only the last path segment is read, as a KeyCode name, so "<Keyboard>/escape" gives
            // Escape. A segment that names no KeyCode gives None, and that action never fires. The
            // Input System instead resolves full control paths, composites and interactions.
            key = Enum.TryParse(control, true, out KeyCode k) ? k : KeyCode.None;
        }
        public void Enable() { if (!enabled) { enabled = true; enabledActions.Add(this); } }
        public void Disable() { enabled = false; enabledActions.Remove(this); }

        internal static void Dispatch(ICollection<KeyCode> pressed)
        {
            foreach (var a in enabledActions.ToList())
                if (a.enabled && pressed.Contains(a.key)) a.performed?.Invoke(new CallbackContext());
        }
    }
}

namespace Unity.Collections
{
    public enum Allocator { Temp, Persistent }

    /// <summary>Backed by a managed array; copies share it, so Dispose frees it for all.</summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        sealed class Buffer { internal T[] items; }
        readonly Buffer buffer;
        /// <summary>
        /// The allocator is ignored, so a Temp array here lives until Dispose or garbage
        /// collection, while Unity frees Temp memory at the end of the frame.
        /// </summary>
        public NativeArray(T[] array, Allocator allocator) => buffer = new Buffer { items = (T[])array.Clone() };
        public bool IsCreated => buffer?.items != null;
        public int Length => buffer?.items?.Length ?? 0;
        public T[] ToArray() => (T[])(buffer?.items ?? throw new ObjectDisposedException("NativeArray")).Clone();
        public void Dispose()
        {
            if (!IsCreated) throw new ObjectDisposedException("The NativeArray has been deallocated");
            buffer.items = null;
        }
        /// <summary>
        /// Copies the contents into a new array, so a later write to the NativeArray or a Dispose
        /// does not reach the ReadOnly. Unity's ReadOnly is a view over the same memory.
        /// </summary>
        public ReadOnly AsReadOnly() => new ReadOnly(ToArray());

        public readonly struct ReadOnly
        {
            readonly T[] items;
            internal ReadOnly(T[] items) => this.items = items;
            public int Length => items.Length;
            public T[] ToArray() => (T[])items.Clone();
        }
    }
}

namespace Cysharp.Threading.Tasks
{
    /// <summary>An awaitable over a Task, usable as an async method's return type.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;
        public UniTask(Task<T> task) => this.task = task;
        public Awaiter GetAwaiter() => new Awaiter(task.GetAwaiter());
        public Task<T> AsTask() => task;

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly TaskAwaiter<T> inner;
            internal Awaiter(TaskAwaiter<T> inner) => this.inner = inner;
            public bool IsCompleted => inner.IsCompleted;
            public T GetResult() => inner.GetResult();
            public void OnCompleted(Action continuation) => inner.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => inner.UnsafeOnCompleted(continuation);
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> inner;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { inner = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult(T result) => inner.SetResult(result);
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}

namespace B83.Image.GIF
{
    /// <summary>Animation frames decoded through SkiaSharp (rows bottom-up).</summary>
    internal static class Frames
    {
        internal static List<(Color32[] pixels, int durationMs)> Decode(byte[] data, out int width, out int height)
        {
            using var codec = SKCodec.Create(new MemoryStream(data)) ?? throw new InvalidDataException("Not an image");
            width = codec.Info.Width;
            height = codec.Info.Height;
            var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            var bitmaps = new List<SKBitmap>();
            var frames = new List<(Color32[], int)>();
            int count = Math.Max(1, codec.FrameCount);
            for (int i = 0; i < count; i++)
            {
                var bitmap = new SKBitmap(info);
                int required = codec.FrameCount > 0 ? codec.FrameInfo[i].RequiredFrame : -1;
                if (required >= 0) bitmaps[required].CopyTo(bitmap);
                codec.GetPixels(info, bitmap.GetPixels(), new SKCodecOptions(i, required));
                bitmaps.Add(bitmap);
                var pixels = new Color32[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        var c = bitmap.GetPixel(x, height - 1 - y);
                        pixels[y * width + x] = new Color32(c.Red, c.Green, c.Blue, c.Alpha);
                    }
                frames.Add((pixels, codec.FrameCount > 0 ? codec.FrameInfo[i].Duration : 0));
            }
            bitmaps.ForEach(b => b.Dispose());
            return frames;
        }
    }

    public class GIFScreen
    {
        public ushort width, height;
    }

    public class GIFImageData
    {
        public Color32[] colors;
        public float delay;
    }

    public class GIFImage
    {
        public GIFScreen screen = new GIFScreen();
        public List<GIFImageData> imageData = new List<GIFImageData>();

        /// <summary>Shows the frame due at the current time on the texture.</summary>
        public void FlipToImage(Texture2D texture, float fps, bool loop)
        {
            if (imageData.Count == 0) return;
            int index = (int)(Time.unscaledTime * fps);
            index = loop ? index % imageData.Count : Math.Min(index, imageData.Count - 1);
            texture.SetPixels32(imageData[index].colors);
            texture.Apply();
        }

        /// <summary>Draws each frame on the texture, hands it on, and waits the frame's delay.</summary>
        public IEnumerator RunAnimation(Action<Texture2D> onFrame, Texture2D texture, bool loop, float fpsOverride = -1)
        {
            do
            {
                foreach (var frame in imageData)
                {
                    texture.SetPixels32(frame.colors);
                    texture.Apply();
                    onFrame(texture);
                    yield return new WaitForSeconds(fpsOverride > 0 ? 1f / fpsOverride : Math.Max(frame.delay, 0.02f));
                }
            } while (loop);
        }
    }

    public class GIFLoader
    {
        public static bool GifFileHeaderFound(Unity.Collections.NativeArray<byte>.ReadOnly data)
        {
            if (data.Length < 6) return false;
            var header = System.Text.Encoding.ASCII.GetString(data.ToArray(), 0, 6);
            return header == "GIF87a" || header == "GIF89a";
        }

        public Task<GIFImage> Load(Stream stream, int startFrame) => Host.Track(Task.Run(() =>
        {
            var bytes = stream is MemoryStream ms ? ms.ToArray() : ReadAll(stream);
            var image = new GIFImage();
            var frames = Frames.Decode(bytes, out int w, out int h);
            image.screen.width = (ushort)w;
            image.screen.height = (ushort)h;
            foreach (var (pixels, ms2) in frames.Skip(startFrame))
                image.imageData.Add(new GIFImageData { colors = pixels, delay = ms2 / 1000f });
            return image;
        }));

        static byte[] ReadAll(Stream s)
        {
            using var copy = new MemoryStream();
            s.CopyTo(copy);
            return copy.ToArray();
        }
    }
}

namespace unity.libwebp
{
    public static unsafe class NativeLibwebp
    {
        [DllImport("libwebp.so.7", CallingConvention = CallingConvention.Cdecl)]
        public static extern int WebPGetInfo(byte* data, UIntPtr data_size, int* width, int* height);
    }
}

namespace WebP
{
    public static class Texture2DExt
    {
        public static unsafe void GetWebPDimensions(byte[] bytes, out int width, out int height)
        {
            int w = 0, h = 0;
            fixed (byte* p = bytes) unity.libwebp.NativeLibwebp.WebPGetInfo(p, (UIntPtr)bytes.Length, &w, &h);
            width = w;
            height = h;
        }
    }
}

namespace WebP.Experiment.Animation
{
    public static class WebPDecoderWrapper
    {
        /// <summary>The frames of an (animated) WebP with each frame's end time in milliseconds.</summary>
        public static Task<List<(Texture2D, int)>> Decode(byte[] bytes) => Host.Track(Task.Run(() =>
        {
            var frames = B83.Image.GIF.Frames.Decode(bytes, out int w, out int h);
            var result = new List<(Texture2D, int)>();
            int timestamp = 0;
            foreach (var (pixels, duration) in frames)
            {
                var tex = new Texture2D(w, h);
                tex.SetPixels32(pixels);
                timestamp += duration;
                result.Add((tex, timestamp));
            }
            return result;
        }));
    }

    /// <summary>Hands one frame at a time to OnRender, at the frames' timestamps.</summary>
    public class WebPRendererWrapperOneFrame<T>
    {
        readonly List<(T frame, int timestamp)> frames;
        public Action<T> OnRender;
        public bool IsPlaying { get; private set; }
        public int totalFrame => frames.Count;
        float clock;
        int current = -1;

        public WebPRendererWrapperOneFrame(List<(T, int)> frames) => this.frames = frames;

        void Tick()
        {
            if (!IsPlaying) { Engine.EveryFrame.Remove(Tick); return; }
            clock += Time.unscaledDeltaTime * 1000;
            int total = frames.Count == 0 ? 1 : Math.Max(1, frames[^1].timestamp);
            float t = clock % total;
            int index = frames.FindIndex(f => t < f.timestamp);
            if (index < 0) index = frames.Count - 1;
            if (index != current) { current = index; OnRender?.Invoke(frames[index].frame); }
        }

        /// <summary>Plays on the engine's frames (the library's own thread is not needed here).</summary>
        public void Start(bool useThread = false)
        {
            if (IsPlaying || frames.Count == 0) return;
            IsPlaying = true;
            current = -1;
            clock = 0;
            OnRender?.Invoke(frames[0].frame);
            current = 0;
            Engine.EveryFrame.Add(Tick);
        }

        public void Stop() => IsPlaying = false;

        public IEnumerator WebGLRenderAnimation()
        {
            IsPlaying = true;
            int previous = 0;
            for (int i = 0; IsPlaying && frames.Count > 0; i = (i + 1) % frames.Count)
            {
                if (i == 0) previous = 0;
                OnRender?.Invoke(frames[i].frame);
                if (!IsPlaying) yield break;
                yield return new WaitForSeconds(Math.Max(frames[i].timestamp - previous, 20) / 1000f);
                previous = frames[i].timestamp;
            }
        }
    }
}

namespace ZXing
{
    /// <summary>The Unity binding's writer: renders a code as Color32 pixels, dark (0,0,0) and light (255,255,255).</summary>
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter() => Renderer = new Color32Renderer();
    }

    public class Color32Renderer : Rendering.IBarcodeRenderer<Color32[]>
    {
        public Color32[] Render(Common.BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);
        public Color32[] Render(Common.BitMatrix matrix, BarcodeFormat format, string content, Common.EncodingOptions options)
        {
            var pixels = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255);
            return pixels;
        }
    }
}
