/*
 * Fetches WebP bytes from a URL or a local file path and turns them into textures shown on this
 * GameObject's MeshRenderer material. An extension method makes a Unity AsyncOperation awaitable
 * by completing a task from its completed event. WebPImporterCoroutinePlayer hands its URL to
 * WebPCustomImporter.PlayWebpAnimationWebGL and receives textures through a callback; its Download
 * coroutine fetches bytes and decodes them into frames. WebPCoroutinePlayer's Download coroutine
 * waits, fetches the bytes into its DataArray field, converts them into textures and drives them
 * through a one-frame renderer wrapper whose OnRender event updates the material.
 */
namespace NFTStreaming
{

    using System.IO;
    using UnityEngine;
    using UnityEngine.Networking;

    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using NFTStreaming;

    public static class ExtensionMethodsWebPCustom
    {
        /// <summary>
        /// Lets code await a Unity AsyncOperation: a TaskCompletionSource is completed from the
        /// operation's completed event, and the awaiter of its untyped Task is returned, so the
        /// await yields no value.
        /// </summary>
        public static TaskAwaiter GetAwaiter(this AsyncOperation asyncOp)
        {
            var tcs = new TaskCompletionSource<object>();
            asyncOp.completed += obj => { tcs.SetResult(null); };
            return ((System.Threading.Tasks.Task)tcs.Task).GetAwaiter();
        }
    }

    public class WebPImporterCoroutinePlayer : MonoBehaviour
    {
        [Tooltip("'https://www.website.com:port/folder1/filename.txt' or 'Project/StreamingAssets/filename.txt'")] public string URL = "https://i.seadn.io/gae/9yKFZzW0976In_4JfocVC_maMlvUUhOeULTnS7XFJ745RMCiQWVZbx2zVRqDiJPMCU0VZF8nkBnZ7x_fjLSJDJUIdF_7hhEQ0o5Qgg?auto=format&w=1000";

        public int AddMiliSecondsPerFrame = 20;

        public WebPCustomImporter webpImporter;

        public MeshRenderer meshRenderer;

        byte[] DataArray;

        void Start()
        {
            // The importer coroutine runs on this component, so it stops if this GameObject is
            // deactivated or the component destroyed.
            StartCoroutine(WebPCustomImporter.PlayWebpAnimationWebGL(URL, WebpAnimationCallback));
        }

        void WebpAnimationCallback(Texture2D texture)
        {
            // A null texture is ignored, so the material keeps whatever texture it had.
            if (texture == null)
            {
                return;
            }
            try
            {
                // Uses the MeshRenderer found on this GameObject, not the meshRenderer field; any
                // exception here is caught and logged.
                GetComponent<MeshRenderer>().material.mainTexture = texture;
            }
            catch (System.Exception e)
            {
                Debug.LogError("[WebP] texture not set: " + e.Message);
            }
        }


        private IEnumerator Download()
        {
            // Loading starts only after a 30-second wait in scaled game time.
            yield return new WaitForSeconds(30);

            if (string.IsNullOrEmpty(URL))
            {
                Debug.LogError("[WebP] Loading path can not be empty");
                yield break;
            }
            Debug.Log("[WebP] Try loading WebP file: " + URL);

            // Any URL containing "//", such as one with a scheme, is fetched with UnityWebRequest;
            // anything else is treated as a file path.
            if (URL.Contains("//") || URL.Contains("///"))
            {
                var request = UnityWebRequest.Get(URL);
                request.downloadHandler = new DownloadHandlerBuffer();
                var op = request.SendWebRequest();

                var processed = false;
                // The loop polls once per frame; processed ensures the result is captured exactly
                // once, and DataArray is null when the request did not succeed.
                do
                {
                    if (op.isDone && !processed)
                    {
                        DataArray = request.result == UnityWebRequest.Result.Success ? request.downloadHandler.data : null;

                        processed = true;

                    }
                    yield return null;

                } while (!op.isDone || !processed);

                request.Dispose();

            }
            else
            {
                // A read error is logged, and decoding below is skipped when nothing was read.
                try
                {
                    DataArray = System.IO.File.ReadAllBytes(URL);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("[WebP] load error: " + e.Message);

                }
            }
            if (DataArray == null)
            {
                Debug.LogError("[WebP] Nothing loaded from: " + URL);
                yield break;
            }
            // Decoding runs as a task; the coroutine yields a frame at a time until it completes,
            // then reads the decoded frames and disposes the task.
            var taskDecode = WebP.Experiment.Animation.WebPDecoderWrapper.Decode(DataArray);

            do
            {
                yield return null;
            }
            while (!taskDecode.GetAwaiter().IsCompleted);


            var framesFromTask = taskDecode.Result;

            taskDecode.Dispose();

            // Clearing the field drops this component's reference to the raw bytes once they are
            // decoded.
            DataArray = null;

            yield break;
        }

        /// <summary>
        /// Awaits the request by polling every 16 ms, about one frame at 60 fps, and then returns
        /// the download handler's bytes.
        /// </summary>
        private static async System.Threading.Tasks.Task<byte[]> LoadAsync(string path)
        {
            UnityWebRequest www = UnityWebRequest.Get(path);
            UnityWebRequestAsyncOperation op = www.SendWebRequest();
            while (!op.isDone)
                await System.Threading.Tasks.Task.Delay(16);
            return www.downloadHandler.data;
        }
    }

    public class WebPCoroutinePlayer : MonoBehaviour
    {
        [Tooltip("'https://www.website.com:port/folder1/filename.txt' or 'Project/StreamingAssets/filename.txt'")] public string URL = "https://i.seadn.io/gae/9yKFZzW0976In_4JfocVC_maMlvUUhOeULTnS7XFJ745RMCiQWVZbx2zVRqDiJPMCU0VZF8nkBnZ7x_fjLSJDJUIdF_7hhEQ0o5Qgg?auto=format&w=1000";

        public int AddMiliSecondsPerFrame = 20;
        public WebP.Experiment.Animation.WebPRendererWrapperOneFrame<Texture2D> wepPRenderer;

        public MeshRenderer meshRenderer;
        byte[] DataArray;
        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(Download());
        }

        private IEnumerator Download()
        {
            // As in the other player, loading starts only after a 30-second wait.
            yield return new WaitForSeconds(30);

            if (string.IsNullOrEmpty(URL))
            {
                Debug.LogError("[WebP] Loading path can not be empty");
                yield break;
            }
            Debug.Log("[WebP] Try loading WebP file: " + URL);
            
                    if (URL.Contains("//") || URL.Contains("///"))
                    {
                        var request = UnityWebRequest.Get(URL);
                        request.downloadHandler = new DownloadHandlerBuffer();
                        var op = request.SendWebRequest();

                        var processed = false;
                        do
                        {
                            if (op.isDone && !processed)
                            {
                                // Only a successful request leaves bytes in DataArray; a failure
                                // leaves it null, which the check below reports.
                                DataArray = request.result == UnityWebRequest.Result.Success ? request.downloadHandler.data : null;
                                processed = true;
                            }
                            yield return null;
                            
                        } while (!op.isDone || !processed);

                        request.Dispose();

                    }
                    else
                    {
                        try
                        {
                            DataArray = System.IO.File.ReadAllBytes(URL);
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError("[WebP] load error: " + e.Message);

                        }
                    }

            // A failed download or read leaves nothing to convert.
            if (DataArray == null)
            {
                Debug.LogError("[WebP] Nothing loaded from: " + URL);
                yield break;
            }

            // The bytes are turned into a list of textures, which the one-frame renderer wrapper
            // takes as its frame source.
            var tempList = WebPCustomTexture2DExt.LoadTexture2DFromWebP(DataArray);

            wepPRenderer = new WebP.Experiment.Animation.WebPRendererWrapperOneFrame<Texture2D>(tempList);

            // Each rendered frame replaces the main texture on this GameObject's MeshRenderer
            // material, not the meshRenderer field, and GetComponent runs again on every frame.
            wepPRenderer.OnRender += (Texture2D textureUpdate) => { GetComponent<MeshRenderer>().material.mainTexture = textureUpdate; };

            wepPRenderer.Start();

            // Clearing the field drops this component's reference to the raw bytes once the
            // textures are built.
            DataArray = null;

            yield break;
        }

        /// <summary>
        /// Same polling loader as in the other player: 16 ms delays until done, then the handler's
        /// bytes.
        /// </summary>
        static async System.Threading.Tasks.Task<byte[]> LoadAsync(string path)
        {
            UnityWebRequest www = UnityWebRequest.Get(path);
            UnityWebRequestAsyncOperation op = www.SendWebRequest();
            while (!op.isDone) await System.Threading.Tasks.Task.Delay(16);
            return www.downloadHandler.data;
        }
    }
}
