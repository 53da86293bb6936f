using UnityEngine;
using UnityEngine.Networking;

namespace NFTStreaming
{
    /// <summary>
    /// A component used to play gif in Unity GameObjects. 
    /// </summary>
    public class GifPlayer : MonoBehaviour
    { 
        /// <summary>
        /// A placeholder until a real GIF URL is entered in the inspector.
        /// </summary>
        public string GifUrlTest = "Place Gif Url Path Here";

    }
}
