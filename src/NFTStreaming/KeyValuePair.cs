/*
 * Serializable string key and value, used here as HTTP request headers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NFTStreaming
{
    [Serializable]
    public class KeyValuePair
    {
        public string Key;
        public string Value;
    }
}
