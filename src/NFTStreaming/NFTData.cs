namespace NFTStreaming
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Networking;
    using Unity.Collections;

    [System.Serializable]
    public class KeyRawImagePair
    {
        public TextureKeys Key;
        public UnityEngine.UI.RawImage RawImage;
    }


    [System.Serializable]
    public class KeyTextAttribute
    {
        public TMPro.TMP_Text Label;
        public TMPro.TMP_Text Info;
        public TMPro.TMP_Text Percentage;
        [SerializeField]
        string key;

        public string Key { get => key; set => key = value; }
    }

    /// <summary>
    /// Holds one token's links, metadata, images and attributes, plus raw media bytes in a native
    /// array that this component frees.
    /// </summary>
    public class NFTData : MonoBehaviour
    {
        public string URLImage;
        public string URLAnimation;
        public string URLPage;
        public string URLCollection;
        public string TokenID;
        public string CollectionName;
        public string Author;

        public FrameData FrameData;
        /// <summary>
        /// Falls back to "ALL" when no FrameData is set or its FrameID is null.
        /// </summary>
        public string FrameID { get => FrameData?.FrameID ?? "ALL";}

        public List<KeyTexturePair> Images;//This implementation is intended to be for mini entries

        public List<KeyAttributePair> Attributes;//This implementation for the future will intended to be for bigger entry of the attributes on the web or mobil app

        public NativeArray<byte> dataArray;
        public bool IsDataArray;

        public MediaTypes MediaType;

        void OnDestroy()
        {
            // Dispose only a created, non-empty array; native memory is not reclaimed by the
            // garbage collector.
            if (dataArray.Length >0 && dataArray.IsCreated)
            {
                dataArray.Dispose();
            }

        }

    }

}
