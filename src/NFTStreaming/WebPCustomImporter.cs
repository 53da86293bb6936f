using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using WebP.Experiment.Animation;

namespace NFTStreaming
{
    public class WebPCustomImporter
    {
        /// <summary>
        /// Downloads an animated WebP, decodes it and hands each frame to onFrame at its time,
        /// looping. A failed download is logged and nothing is played.
        /// </summary>
        public static IEnumerator PlayWebpAnimationWebGL(string url, Action<Texture2D> onFrame)
        {
            var request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning($"[WebP] Failed loading {url}: {request.error}");
                yield break;
            }

            var decode = WebPDecoderWrapper.Decode(request.downloadHandler.data);
            request.Dispose();
            while (!decode.IsCompleted)
            {
                yield return null;
            }

            var renderer = new WebPRendererWrapperOneFrame<Texture2D>(decode.Result);
            renderer.OnRender += onFrame;
            yield return renderer.WebGLRenderAnimation();
        }
    }
}
