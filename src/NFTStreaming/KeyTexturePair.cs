/*
 * Serializable pairing of a TextureKeys value with a texture; the texture stays null after
 * construction.
 */
using System;
using UnityEngine;

namespace NFTStreaming
{
    [Serializable]
    public class KeyTexturePair
    {
        public TextureKeys Key;
        public Texture2D Texture;

        public KeyTexturePair(TextureKeys key) { 
            Key = key;
        }
    }
}
