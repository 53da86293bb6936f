using System.Collections.Generic;
using UnityEngine;
using WebP.Experiment.Animation;

namespace NFTStreaming
{
    public static class WebPCustomTexture2DExt
    {
        /// <summary>
        /// Decodes every frame of a WebP, each with its timestamp in milliseconds. Textures are not
        /// compressed here, whatever compress says.
        /// </summary>
        public static List<(Texture2D, int)> LoadTexture2DFromWebP(byte[] bytes, bool compress = false)
        {
            return WebPDecoderWrapper.Decode(bytes).Result;
        }
    }
}
