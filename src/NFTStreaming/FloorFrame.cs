using UnityEngine;

namespace NFTStreaming
{
    /// <summary>
    /// Editor-side record of the floor layout entry a frame was given.
    /// </summary>
    public class FloorFrame : MonoBehaviour
    {
        public FloorEntry FloorEntry = new FloorEntry();
    }
}
