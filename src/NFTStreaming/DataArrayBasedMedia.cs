using UnityEngine;

namespace NFTStreaming
{
    /// <summary>
    /// Base of the streamers that play an NFT's media (gif, webp, audio, video) on its object.
    /// </summary>
    public abstract class DataArrayBasedMedia : MonoBehaviour
    {
        protected Texture2D textureToDisplay;

        public virtual void InitDisplay(NFTData nftData) { }

        public virtual void Play(string playInfo = "") { }

        public virtual void Stop() { }

        public virtual void PlayOnGUIEditor() { }

        public virtual void CleanUp() { }

        public virtual Texture2D DisplayTexture()
        {
            return textureToDisplay;
        }
    }
}
