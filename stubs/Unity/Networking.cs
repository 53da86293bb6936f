// Stand-in for UnityEngine.Networking: UnityWebRequest over HttpClient with Unity's results, and
// the download handlers (buffer, file, texture: png/jpeg only, audio clip: WAV PCM decoded).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Unity.Collections;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        /// <summary>
        /// The client's 30-second timeout applies to every request here, whereas Unity's
        /// UnityWebRequest.timeout defaults to 0, which means no timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public ulong downloadedBytes { get; private set; }

        public UnityWebRequest(string url) => this.url = url;
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            headers[name] = value;
        }

        /// <summary>The request runs on the thread pool; it completes on the main thread in a later frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation(this);
            var task = Fetch();
            lock (Host.InFlight) Host.InFlight.Add(task);
            void Poll()
            {
                if (!task.IsCompleted) return;
                Engine.EveryFrame.Remove(Poll);
                lock (Host.InFlight) Host.InFlight.Remove(task);
                var (status, body, failure) = task.Result;
                if (failure != null) Finish(Result.ConnectionError, failure);
                else
                {
                    downloadedBytes = (ulong)body.Length;
                    var handlerError = downloadHandler?.Receive(body);
                    // The reason text is the HttpStatusCode enum name, for example NotFound for
                    // 404, where Unity gives the reason phrase, as in "HTTP/1.1 404 Not Found".
                    if (status >= 400) Finish(Result.ProtocolError, $"HTTP/1.1 {status} {(System.Net.HttpStatusCode)status}");
                    else if (handlerError != null) Finish(Result.DataProcessingError, handlerError);
                    else Finish(Result.Success, null);
                }
                op.Complete();
            }
            Engine.EveryFrame.Add(Poll);
            return op;
        }

        void Finish(Result r, string e)
        {
            result = r;
            error = e;
        }

        async Task<(int, byte[], string)> Fetch()
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var response = await client.SendAsync(request).ConfigureAwait(false);
                return ((int)response.StatusCode, await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false), null);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                // Every caught failure, including a timeout or an unresolvable host, gets this one
                // message and a ConnectionError, while Unity has separate texts such as "Cannot
                // resolve destination host".
                return (0, new byte[0], "Cannot connect to destination host");
            }
        }

        /// <summary>
        /// Does nothing, whereas Unity's Dispose releases the request and, by default, its download
        /// handler.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => webRequest = request;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }

    public class DownloadHandler
    {
        byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        public NativeArray<byte>.ReadOnly nativeData => new NativeArray<byte>(bytes ?? new byte[0], Allocator.Temp).AsReadOnly();
        /// <summary>Takes the body; returns an error text when the handler cannot process it.</summary>
        internal string Receive(byte[] body)
        {
            bytes = this is DownloadHandlerFile ? null : body; // as in Unity, a file handler gives no data out
            return Process(body);
        }
        internal virtual string Process(byte[] body) => null;
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) => this.path = path;
        internal override string Process(byte[] body)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, body);
            return null;
        }
    }

    /// <summary>Decodes PNG and JPEG only, as Unity's does; anything else is a data processing error.</summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override string Process(byte[] body)
        {
            bool png = body.Length > 4 && body[0] == 0x89 && body[1] == 'P', jpeg = body.Length > 3 && body[0] == 0xFF && body[1] == 0xD8;
            var tex = new Texture2D(2, 2);
            if ((png || jpeg) && tex.LoadImage(body)) { texture = tex; return null; }
            return "Failed to decode texture";
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    /// <summary>WAV PCM is decoded into samples; other audio gives a clip with no samples.</summary>
    public class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string uri;
        public AudioClip audioClip { get; private set; }
        /// <summary>
        /// The audioType argument is ignored, and the body is decoded as WAV whenever its bytes
        /// parse as WAV, while Unity picks the decoder from the given AudioType.
        /// </summary>
        public DownloadHandlerAudioClip(string uri, Enum audioType) => this.uri = uri;
        internal override string Process(byte[] body)
        {
            audioClip = Wav.Decode(body) ?? new AudioClip();
            audioClip.name = Path.GetFileNameWithoutExtension(new Uri(uri, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(uri).AbsolutePath : uri);
            return null;
        }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    static class Wav
    {
        internal static AudioClip Decode(byte[] b)
        {
            if (b.Length < 44 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return null;
            int channels = 1, rate = 44100, bits = 16, pos = 12;
            while (pos + 8 <= b.Length)
            {
                var id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(b, pos + 10);
                    rate = BitConverter.ToInt32(b, pos + 12);
                    bits = BitConverter.ToInt16(b, pos + 22);
                }
                else if (id == "data")
                {
                    int bytesPer = bits / 8, count = Math.Min(size, b.Length - pos - 8) / bytesPer;
                    var samples = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        int at = pos + 8 + i * bytesPer;
                        samples[i] = bits == 8 ? (b[at] - 128) / 128f : BitConverter.ToInt16(b, at) / 32768f;
                    }
                    var clip = AudioClip.Create("", count / Math.Max(1, channels), channels, rate, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                pos += 8 + size + (size & 1);
            }
            return null;
        }
    }
}
