/*
 * Decodes GIF bytes into a GIFImage and plays its frames on this object's MeshRenderer material.
 * StartAsyncLoadOfGif runs AsyncLoadOfGif as a coroutine. That coroutine stops any running
 * animation, decodes on a UniTask that it polls once per frame, and sizes textureToDisplay to the
 * GIF screen. With PlayAfterLoad it then starts Play in play mode or when a MeshRenderer is
 * present, and PlayOnGUIEditor otherwise. Play and Stop share playCoroutine, which is non-null
 * only while the animation coroutine runs. Reset and CleanUp clear the image, the texture and the
 * material texture.
 */
using B83.Image.GIF;
using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using Unity.Collections;
using UnityEngine;

namespace NFTStreaming {
    public class GifStreamer : DataArrayBasedMedia {

        public bool PlayAfterLoad = true;
        public bool StopOn1stFrame = true;
        public float FPSOverride = -1f;
        public bool PlayInGuiEditor;
        /// <summary>
        /// Set while decoding is in progress, from just after the first yield of AsyncLoadOfGif
        /// until the display texture is created, and not saved with the component.
        /// </summary>
        [NonSerialized]
        public bool processingGif;
        private MeshRenderer meshRenderer;
        public event Action GifLoaded;
        public Coroutine playCoroutine;

        GIFImage GifImage;

        private void Start() {
            meshRenderer = GetComponent<MeshRenderer>();
            textureToDisplay = null;
        }
        public void StartAsyncLoadOfGif(NativeArray<byte> nativeArray) {
            StartCoroutine(AsyncLoadOfGif(nativeArray));
        }
        /// <summary>
        /// Start Loading Process of Gif
        /// </summary>
        /// <param name="nativeArray"></param>
        /// <returns></returns>
        public IEnumerator AsyncLoadOfGif(NativeArray<byte> nativeArray) {
            // Copies the bytes into a managed array before the first yield, so the rest of the
            // coroutine, which spans several frames, does not read the native array.
            byte[] nativeArrayCache = nativeArray.ToArray();
            Stop();
            GifImage = null;
            textureToDisplay = null;
            yield return null;
            processingGif = true;

            using (BinaryWriter binWriter = new BinaryWriter(new MemoryStream())) {

                binWriter.Write(nativeArrayCache);

                UniTask<GIFImage> task = ProcessGIFImageTask(binWriter.BaseStream);
                do {
                    yield return null;
                } while (!task.GetAwaiter().IsCompleted);

                // The task has completed by this point, so Result returns at once. A decoding
                // failure is rethrown here and ends the coroutine with processingGif still true.
                GifImage = task.AsTask().Result;

                textureToDisplay = new Texture2D(GifImage.screen.width, GifImage.screen.height);

            }
            processingGif = false;

            // GifLoaded fires only when PlayAfterLoad is set; without it the image is loaded but
            // neither the event nor playback happens.
            if (PlayAfterLoad) {
                GifLoaded?.Invoke();

                if (Application.isPlaying || GetComponent<MeshRenderer>() != null)
                    Play();
                else
                    PlayOnGUIEditor();
            }
        }
        /// <summary>
        /// Task wrapper to process GIF
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public async UniTask<GIFImage> ProcessGIFImageTask(Stream stream) {
            GIFLoader g = new GIFLoader();
            return await g.Load(stream, 0);
        }
        public override void PlayOnGUIEditor() {
            if (GifImage == null || GifImage.imageData.Count == 0 || textureToDisplay == null) {
                return;
            }
            GifImage.FlipToImage(textureToDisplay, 15f, true);
        }
        public override void Play(string playInfo = "") {
            // Does nothing until a GIF is loaded, and nothing while an animation coroutine is
            // already running, so repeated calls start at most one coroutine.
            if (GifImage == null || textureToDisplay == null || playCoroutine != null) {
                return;
            }
            if (playCoroutine == null) {
                if (!meshRenderer) {
                    meshRenderer = GetComponent<MeshRenderer>();
                }
                playCoroutine = StartCoroutine(GifImage.RunAnimation(texUpdate => {
                    // At runtime, material gives this renderer its own material instance; in the
                    // editor, sharedMaterial is changed instead.
                    if (Application.isPlaying) { //runtime
                        meshRenderer.material.mainTexture = texUpdate;
                    }
                    else { // editor
                        meshRenderer.sharedMaterial.mainTexture = texUpdate;
                    }
                }, textureToDisplay, true, FPSOverride));
                // On the first runtime play with StopOn1stFrame set, the flag is cleared and the
                // coroutine is stopped right after it starts. Only what the coroutine does before
                // its first yield takes effect, and later Play calls run the full animation.
                if (StopOn1stFrame && Application.isPlaying) {
                    StopOn1stFrame = false;
                    Stop();
                }
            }
        }

        public override void Stop() {
            if (playCoroutine == null) {
                return;
            }
            StopCoroutine(playCoroutine);
            // Clearing the handle lets a later Play start a new coroutine.
            playCoroutine = null;
        }

        public void Reset() {
            Stop();
            GifImage = null;
            textureToDisplay = null;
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
            // Acts only after meshRenderer has been found in Start or Play. It then also removes
            // this object's GifPlayer, using DestroyImmediate outside play mode, where Destroy is
            // not allowed.
            if (meshRenderer != null) {
                Reset();
                if (GetComponent<GifPlayer>() != null) {
                    if (Application.isPlaying) {
                        Destroy(GetComponent<GifPlayer>());
                    }
                    else {
                        DestroyImmediate(GetComponent<GifPlayer>());
                    }
                }
            }
        }
        private void OnDestroy() {
            CleanUp();
        }
    }
}
