// Stand-in for Unity's textures (codecs through SkiaSharp), sprites, materials, meshes, renderers,
// cameras and the blank screen, audio (clips, sources with a play position and spectrum, mixer),
// video players, and the application services (Application, Screen, Cursor, Debug, PlayerPrefs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SkiaSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Pixels are Color32, rows bottom-up as in Unity.</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipChain arguments are ignored: pixels are always kept as Color32 and no
        /// mipmaps exist, unlike Unity, where the format sets the stored layout.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => Resize(width, height);
        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors)
        {
            // Only an array of exactly width*height is accepted, so a longer array throws here,
            // while Unity takes an array of at least that size, as the message says.
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, colors.Length);
        }
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here; Unity clamps or repeats
        /// them according to the texture's wrapMode, which is Repeat by default.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
        /// <summary>
        /// Pixel writes are visible at once in this stub, so Apply does nothing; in Unity it
        /// uploads the changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Copies from the screen (a blank frame buffer) into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Screen.Pixel((int)source.x + x, (int)source.y + y));
        }

        public bool LoadImage(byte[] data)
        {
            using var bitmap = SKBitmap.Decode(data);
            if (bitmap == null) return false;
            FromBitmap(bitmap);
            return true;
        }

        internal void FromBitmap(SKBitmap bitmap)
        {
            Resize(bitmap.Width, bitmap.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = bitmap.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color32(c.Red, c.Green, c.Blue, c.Alpha);
                }
        }

        internal static Texture2D FromBitmapNew(SKBitmap bitmap)
        {
            var t = new Texture2D(1, 1);
            t.FromBitmap(bitmap);
            return t;
        }

        byte[] Encode(SKEncodedImageFormat format, int quality)
        {
            using var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    bitmap.SetPixel(x, height - 1 - y, new SKColor(c.r, c.g, c.b, c.a));
                }
            using var data = bitmap.Encode(format, quality);
            return data.ToArray();
        }
        public byte[] EncodeToPNG() => Encode(SKEncodedImageFormat.Png, 100);
        public byte[] EncodeToJPG(int quality = 75) => Encode(SKEncodedImageFormat.Jpeg, quality);
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public Bounds bounds { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
            var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0);
            return new Sprite { texture = texture, textureRect = rect, pixelsPerUnit = pixelsPerUnit, bounds = new Bounds(center, size) };
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        /// <summary>
        /// The shader is ignored and not stored; a Unity material keeps the shader it was made
        /// with.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// The getter hands back the shared mesh itself, so edits reach every user of it; Unity's
        /// MeshFilter.mesh makes an instance copy on first access.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder;
        public Material sharedMaterial { get => m_Material; set { m_Material = value; instanced = false; } }
        /// <summary>Copies the shared material on first use, so this renderer gets its own.</summary>
        public Material material
        {
            get
            {
                if (!instanced) { m_Material = m_Material ? new Material(m_Material) : new Material((Shader)null); instanced = true; }
                return m_Material;
            }
            set => sharedMaterial = value;
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.Objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
        public static Camera[] allCameras => Engine.Objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components).OfType<Camera>().Where(c => c.enabled).ToArray();
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
    }

    public class TerrainLayer : Object { }

    public class TerrainData : Object
    {
        float[,,] alphamaps = new float[1, 1, 1];
        public Vector3 size { get; set; } = Vector3.one;
        public TerrainLayer[] terrainLayers { get; set; } = new TerrainLayer[0];
        public int alphamapWidth => alphamaps.GetLength(1);
        public int alphamapHeight => alphamaps.GetLength(0);
        public int alphamapLayers => alphamaps.GetLength(2);
        /// <summary>Weights indexed [y, x, layer], as Unity's.</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var result = new float[height, width, alphamapLayers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < alphamapLayers; l++)
                        result[j, i, l] = alphamaps[Math.Clamp(y + j, 0, alphamapHeight - 1), Math.Clamp(x + i, 0, alphamapWidth - 1), l];
            return result;
        }
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            // Writing at (0, 0) replaces the whole array with a copy of map, so map's dimensions
            // become the terrain's alphamap size; in Unity that size is fixed by the alphamap
            // resolution and only the given region is overwritten.
            if (x == 0 && y == 0) { alphamaps = (float[,,])map.Clone(); return; }
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2); l++)
                        alphamaps[y + j, x + i, l] = map[j, i, l];
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
    }

    public class AudioClip : Object
    {
        internal float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    public enum FFTWindow { Blackman }

    /// <summary>Plays nothing audible: the play position advances with the host's unscaled time.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;
        float startedAt, pausedAt = -1;
        bool playing;
        float oneShotEnd = -1;

        public float time
        {
            get
            {
                if (clip == null || !playing) return 0;
                var t = (pausedAt >= 0 ? pausedAt : Time.unscaledTime) - startedAt;
                return loop && clip.length > 0 ? t % clip.length : Math.Min(t, clip.length);
            }
        }
        public bool isPlaying =>
            playing && pausedAt < 0 && clip != null && (loop || Time.unscaledTime - startedAt < clip.length)
            || Time.unscaledTime < oneShotEnd;

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            if (pausedAt >= 0 && playing) startedAt += Time.unscaledTime - pausedAt;
            else startedAt = Time.unscaledTime;
            pausedAt = -1;
            playing = clip != null;
        }
        public void Stop() { playing = false; pausedAt = -1; oneShotEnd = -1; }
        public void Pause() { if (playing && pausedAt < 0) pausedAt = Time.unscaledTime; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (isActiveAndEnabled && oneShot != null) oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTime + oneShot.length);
        }

        /// <summary>Magnitudes of a plain DFT of the clip's samples at the play position; zeros when silent.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples);
            if (!isPlaying || clip == null || clip.data.Length == 0) return;
            int n = samples.Length * 2, start = (int)(time * clip.frequency);
            var block = new float[n];
            for (int i = 0; i < n; i++)
            {
                int s = start + i;
                if (s >= clip.samples) break;
                // The window argument is ignored, so these Blackman weights are applied whatever
                // is passed; any array length is also accepted, whereas Unity requires a power of
                // two from 64 to 8192.
                float w = 0.42f - 0.5f * MathF.Cos(2 * MathF.PI * i / (n - 1)) + 0.08f * MathF.Cos(4 * MathF.PI * i / (n - 1));
                block[i] = clip.data[s * clip.channels + Math.Min(channel, clip.channels - 1)] * w;
            }
            for (int k = 0; k < samples.Length; k++)
            {
                double re = 0, im = 0;
                for (int i = 0; i < n; i++)
                {
                    double a = 2 * Math.PI * k * i / n;
                    re += block[i] * Math.Cos(a);
                    im -= block[i] * Math.Sin(a);
                }
                samples[k] = (float)(Math.Sqrt(re * re + im * im) / n);
            }
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions { get; set; } = DefaultResolutions();
        /// <summary>
        /// This mirrors the values last set through SetResolution; Unity's currentResolution in
        /// windowed mode reports the desktop's resolution instead.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// The new size takes effect at once here; Unity applies a resolution change only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
        /// <summary>The frame buffer: nothing renders, so every pixel is black.</summary>
        internal static Color32 Pixel(int x, int y) => new Color32(0, 0, 0, 255);
        static Resolution[] DefaultResolutions() => new[] { (1280, 720), (1600, 900), (1920, 1080) }
            .Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
        internal static void Reset()
        {
            SetResolution(1920, 1080, true);
            resolutions = DefaultResolutions();
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes the (blank) frame buffer as a PNG.</summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            var shot = new Texture2D(Screen.width * Math.Max(1, superSize), Screen.height * Math.Max(1, superSize));
            shot.ReadPixels(new Rect(0, 0, shot.width, shot.height), 0, 0);
            File.WriteAllBytes(filename, shot.EncodeToPNG());
        }
    }

    public enum CursorLockMode { None, Locked }
    public enum CursorMode { Auto }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        /// <summary>The texture last set (stand-in only, for the host to read).</summary>
        public static Texture2D Current { get; private set; }
        /// <summary>
        /// The hotspot and cursor mode are ignored; only the texture is kept.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Current = texture;
    }

    public static class Application
    {
        internal static readonly List<string> OpenedUrls = new List<string>();
        public static bool isPlaying => true;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Prints the URL; the host keeps a list (stand-in only).</summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }
        public static IReadOnlyList<string> OpenedURLs => OpenedUrls;
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Debug
    {
        static void Write(string kind, object message) => Console.WriteLine(kind + message);
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception)
        {
            Host.Exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> Values =>
            values ??= System.IO.File.Exists(File)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, JsonElement>();
        static void Set(string key, object value)
        {
            // Every Set rewrites the whole JSON file at once, so no Save call is needed; Unity
            // keeps changes in memory until PlayerPrefs.Save or the application quits.
            Values[key] = JsonSerializer.SerializeToElement(value);
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
        }
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) ? v.GetSingle() : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, value);
        internal static void Reset() => values = null;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        /// <summary>Exposes a parameter (what the mixer asset would hold).</summary>
        public void Expose(string name, float value) => exposed[name] = value;
        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }
    }
}

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext { }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;
        /// <summary>Nothing is drawn; each enabled camera reports the end of its render once a frame.</summary>
        internal static void RenderFrame()
        {
            foreach (var cam in Camera.allCameras) endCameraRendering?.Invoke(default, cam);
        }
        internal static void Reset() => endCameraRendering = null;
    }

    public class Volume : Behaviour
    {
        public float priority;
    }

    public class LensFlareComponentSRP : Behaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalCameraData : Behaviour
    {
        public bool renderPostProcessing;
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera) =>
            camera.GetComponent<UniversalAdditionalCameraData>() ?? camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { RenderTexture, MaterialOverride }
    public enum VideoAudioOutputMode { AudioSource, Direct }

    /// <summary>Decodes nothing: Prepare finishes on a later frame, Play/Stop flip its state.</summary>
    public class VideoPlayer : Behaviour
    {
        public string url;
        public bool isLooping;
        public VideoRenderMode renderMode;
        public VideoAudioOutputMode audioOutputMode;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public event EventHandler prepareCompleted;
        public delegate void EventHandler(VideoPlayer source);
        /// <summary>No audio is decoded, so there is no track to switch.</summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void Prepare()
        {
            Engine.NextFrame.Add(() =>
            {
                if (!this || string.IsNullOrEmpty(url)) return;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            });
        }
        public void Play()
        {
            if (!isPrepared) Prepare();
            isPlaying = true;
        }
        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
        }
    }
}
