using UnityEngine;

namespace NFTStreaming
{
    /// <summary>
    /// Marks a frame as a member of a FrameGroup, at position index.
    /// </summary>
    public class FrameDataGroup : MonoBehaviour
    {
        public string FrameGroupID;
        public int index;
        public FrameGroup FrameGroup;
        public NFTData NFTData;
    }
}
