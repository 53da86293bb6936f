/*
 * Decodes WebP bytes into a frame renderer and shows its frames on this object's MeshRenderer
 * material or passes them to OnRenderer subscribers. StartAsyncLoadOfWebP runs AsyncLoadOfWebP as
 * a coroutine. That coroutine stops playback, decodes either with an awaited task or synchronously
 * depending on UseAsyncMethod, and sizes textureToDisplay from the WebP header. With PlayAfterLoad
 * it then starts playback before raising WebPLoaded. Play and PlayOnGUIEditor attach one OnRender
 * handler to the renderer and drive frames either through a coroutine or through the renderer's
 * own Start. Stop, Reset and CleanUp undo this in increasing depth.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Unity.Collections;
using UnityEngine;
using WebP;
using WebP.Experiment.Animation;

namespace NFTStreaming {
    public class WebPStreamer : DataArrayBasedMedia {
        /// <summary>
        /// When true, the task-based decoder and the renderer's own playback are used; when false,
        /// the compressed decoder and the WebGLRenderAnimation coroutine are used.
        /// </summary>
        public bool UseAsyncMethod = false;
        public bool PlayAfterLoad = true;
        public bool StopOn1stFrame = true;
        public float FPSOverride = -1f;
        public bool PlayInGuiEditor;
        public bool IsPlaying = false;
        [NonSerialized]
        public bool processingWebP;
        private MeshRenderer meshRenderer;

        private WebPRendererWrapperOneFrame<Texture2D> WebPRenderer;
        private Coroutine webGLPlay;
        /// <summary>
        /// On Loaded 
        /// </summary>
        public event Action WebPLoaded;

        /// <summary>
        /// On Render Event
        /// </summary>
        public event Action<Texture2D> OnRenderer;
        /// <summary>
        /// True when nothing has subscribed to OnRenderer.
        /// </summary>
        public bool OnRendererNull { 
            get {
                if (OnRenderer != null) {
                    return false;
                }
                return true;
            } 
        }
        

        private void Start() {
            meshRenderer = GetComponent<MeshRenderer>();
            textureToDisplay = null;
        }
        public void StartAsyncLoadOfWebP(NativeArray<byte> nativeArray) {
            StartCoroutine(AsyncLoadOfWebP(nativeArray));
        }
        /// <summary>
        /// Start Loading WebP
        /// </summary>
        /// <param name="nativeArray"></param>
        /// <returns></returns>
        public IEnumerator AsyncLoadOfWebP(NativeArray<byte> nativeArray) {

            // Copied into a managed array before the first yield, so later frames of the coroutine
            // do not read the native array.
            byte[] nativeArrayCache = nativeArray.ToArray();           
            Stop();
            WebPRenderer = null;
            textureToDisplay = null;
            yield return null;

            processingWebP = true;
            if (UseAsyncMethod) {
                // The task is polled once per frame, and Result is read only after the task has
                // completed, so it does not block.
                Task<WebPRendererWrapperOneFrame<Texture2D>> task = WebPExtensions.LoadTexturesAsync(nativeArrayCache);
                do {
                    yield return null;
                } while (!task.GetAwaiter().IsCompleted);
                WebPRenderer = task.Result; ;
            }
            else {
                WebPRenderer = WebPExtensions.LoadTexturesCompressed(nativeArrayCache, false);
                // The compressed path produces vertically flipped frames, so the object is
                // mirrored on Y to undo it, keeping its size. The flip persists on the transform
                // even if a later load uses the async path.
                transform.localScale = new Vector3(transform.localScale.x, -Mathf.Abs(transform.localScale.y), transform.localScale.z);
            }


            // textureToDisplay takes the WebP's own width and height; frames delivered later
            // through OnRender replace it.
            Texture2DExt.GetWebPDimensions(nativeArrayCache, out int width, out int height);

            textureToDisplay = new Texture2D(width, height);

            processingWebP = false;
            if (PlayAfterLoad) {

                if (Application.isPlaying || GetComponent<MeshRenderer>() != null)
                    Play();
                else
                    PlayOnGUIEditor();

                // Raised only with PlayAfterLoad, and only after playback has been started.
                WebPLoaded?.Invoke();
            }
        }
        public override void PlayOnGUIEditor() {
            if (WebPRenderer == null || WebPRenderer.totalFrame == 0 || textureToDisplay == null) {
                return;
            }
            // A handler is attached only when OnRender is empty, so repeated calls do not stack
            // handlers. Whichever of Play or PlayOnGUIEditor attaches first keeps its handler.
            if (WebPRenderer.OnRender == null) {
                WebPRenderer.OnRender += textureUpdate => {
                    textureToDisplay = textureUpdate;
                    OnRenderer?.Invoke(textureToDisplay);
                };
            }
            // Only the synchronous path is driven here, through a coroutine, and only when the
            // renderer reports that it is not already playing.
            if (!UseAsyncMethod && !WebPRenderer.IsPlaying) {
                webGLPlay = StartCoroutine(WebPRenderer.WebGLRenderAnimation());
            }
        }

        /// <summary>
        /// Start Play Loaded Stream
        /// </summary>
        public override void Play(string playInfo = "")
        {
            if (WebPRenderer == null || textureToDisplay == null )
            {
                return;
            }
            if (!meshRenderer)
            {
                meshRenderer = GetComponent<MeshRenderer>();
            }

            if (WebPRenderer.OnRender == null)
            {
                WebPRenderer.OnRender += textureUpdate =>
                {
                    textureToDisplay = textureUpdate;

                    if (Application.isPlaying) //runtime
                    {
                        textureToDisplay = textureUpdate;
                        meshRenderer.material.mainTexture = textureToDisplay;
                        // On the first runtime frame with StopOn1stFrame set, the flag is cleared
                        // and playback stops, leaving that frame on the material. OnRenderer still
                        // receives the frame, and later Play calls run through.
                        if (StopOn1stFrame)
                        {
                            StopOn1stFrame = false;
                            Stop();
                        }
                        OnRenderer?.Invoke(textureUpdate);
                    }
                    else
                    { // editor
                        meshRenderer.sharedMaterial.mainTexture = textureToDisplay;
                    }
                };
            }

            // The synchronous path plays through a coroutine when the renderer is idle. Otherwise
            // the renderer's Start is called, with true when decoding was async or when outside
            // play mode.
            if (!UseAsyncMethod && !WebPRenderer.IsPlaying)
            {
                webGLPlay = StartCoroutine(WebPRenderer.WebGLRenderAnimation());
            }
            else
            {
                WebPRenderer.Start((UseAsyncMethod || !Application.isPlaying));
            }

            // Set whichever path ran; cleared by Stop when a renderer exists.
            IsPlaying = true;
        }

        public override void Stop() {

            // Without a loaded renderer nothing is stopped and IsPlaying keeps its value.
            if (WebPRenderer != null) {
                WebPRenderer.Stop();
                if (webGLPlay != null) {
                    StopCoroutine(webGLPlay);
                }
                IsPlaying = false;
            }
        }
        public void Reset() {
            Stop();
            WebPRenderer = null;
            webGLPlay = null;
            textureToDisplay = null;
            // Unlike Stop, Reset also drops every OnRenderer subscriber and the loaded frames, so
            // a new load is needed before Play works again.
            OnRenderer = null;
            if (meshRenderer != null) {
                if (Application.isPlaying) {
                    meshRenderer.material.mainTexture = null;
                }
                else {
                    meshRenderer.sharedMaterial.mainTexture = null;
                }
            }
        }
        public override void CleanUp() {
            // Acts only after meshRenderer has been found. It then resets and destroys the first
            // WebPStreamer on this object, using DestroyImmediate outside play mode.
            if (meshRenderer != null) {
                Reset();
                if (GetComponent<WebPStreamer>() != null) {
                    if (Application.isPlaying) {
                        Destroy(GetComponent<WebPStreamer>());
                    }
                    else {
                        DestroyImmediate(GetComponent<WebPStreamer>());
                    }
                }
            }
        }
        private void OnDestroy() {
            CleanUp();
        }
    }
}
