using System;

namespace NFTStreaming
{
    /// <summary>
    /// The NFTEntriesFile json: the floor layout (which token or collection goes on which frame)
    /// and the collection entries it refers to.
    /// </summary>
    [Serializable]
    public class NFTEntries
    {
        public FloorEntry[] floorEntries;
        public NFTEntry[] nftEntries;
    }

    /// <summary>
    /// One frame of the floor layout. An empty TokenID with a Collection lets the frame take any
    /// token of that collection.
    /// </summary>
    [Serializable]
    public class FloorEntry
    {
        public string FrameID;
        public string FrameFormat;
        public string TokenID;
        public string Collection;
    }

    [Serializable]
    public class NFTEntry
    {
        public string frameID;
        public string frameLocation;
        public string frameFormat;
        public string urlImage;
        public string urlAnimation;
        public string urlPage;
        public string urlCollection;
        public string CollectionName;
        public string TokenID;
        public string Author;
        public KeyAttributePair[] nftAttributes;
    }
}
