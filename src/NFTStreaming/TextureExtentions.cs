/*
 * Copies pixels into a new RGB24 Texture2D sized like rTex, with no mipmaps. ReadPixels reads from
 * the currently active render target, and alpha is dropped.
 */
using UnityEngine;

namespace NFTStreaming {
    public static class TextureExtentions {
        public static Texture2D ToTexture2D(this RenderTexture rTex) {
            Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
            tex.Apply();
            return tex;
        }
    }
}
