/*
 * Serializable pairing of a string key with a Texture2D.
 */
using System;
using UnityEngine;

namespace NFTStreaming
{
    [Serializable]
    public class KeyTexture2DPair
    {
        public string Key;
        public Texture2D Texture;
    }
}
