using System;
using System.Collections.Generic;

namespace NFTStreaming
{
    /// <summary>
    /// Frames shown as one artwork that can be browsed: the root frame at index 0, then its children.
    /// </summary>
    [Serializable]
    public class FrameGroup
    {
        public string FrameGroupID;
        public List<FrameDataGroup> Frames;
        public int CurrentIndex;
    }
}
