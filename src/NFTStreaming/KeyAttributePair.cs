/*
 * Serializable attribute entry with a label, info text and percentage, looked up by Key through
 * GetKeyAttributePair; the empty constructor leaves all fields null.
 */
using System;
using UnityEngine;

namespace NFTStreaming
{
    [Serializable]
    public class KeyAttributePair
    {
        public string Label;
        public string Info;
        public string Percentage;
        public string Key;
        public KeyAttributePair()
        {

        }
        public KeyAttributePair(string label, string info, string percentage, string key)
        {
            this.Label = label;
            this.Info = info;
            this.Percentage = percentage;
            this.Key = key;
        }

    }
}
