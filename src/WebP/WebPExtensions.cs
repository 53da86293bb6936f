/*
 * Helpers around libwebp decoding: GetWebPHeaderFound copies native bytes into a pinned managed
 * array and reports whether WebPGetInfo recognizes them, discarding the width and height, while
 * the two loaders wrap a decoded texture in a one-frame renderer wrapper, asynchronously or
 * synchronously with an optional compress flag.
 */
using System;
using System.Threading.Tasks;
using Unity.Collections;
using UnityEngine;

namespace WebP
{
    using Experiment.Animation;
    using NFTStreaming;
    using unity.libwebp;

    public static class WebPExtensions
    {
        public static unsafe bool GetWebPHeaderFound(NativeArray<byte>.ReadOnly nativeData)
        {
            byte[] bytes = nativeData.ToArray();

            fixed (byte* pBytes = bytes)
            {
                int width = 0;
                int height = 0;
                // WebPGetInfo returns 0 when the bytes are not a readable WebP header.
                if (NativeLibwebp.WebPGetInfo(pBytes, (UIntPtr)(ulong)bytes.Length, &width, &height) == 0)
                {
                    return false;
                }

                return true;
            }
        }

        public static async Task<WebPRendererWrapperOneFrame<Texture2D>> LoadTexturesAsync(byte[] bytes)
        {
            var b = new WebPRendererWrapperOneFrame<Texture2D>(await WebPDecoderWrapper.Decode(bytes));
            return b;
        }

        public static WebPRendererWrapperOneFrame<Texture2D> LoadTexturesCompressed(byte[] bytes, bool compress = false)
        {
            var rendererWrapper = new WebPRendererWrapperOneFrame<Texture2D>(WebPCustomTexture2DExt.LoadTexture2DFromWebP(bytes, compress));
            return rendererWrapper;
        }
    }
}
