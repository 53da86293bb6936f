using UnityEngine;

namespace NFTStreaming
{
    /// <summary>
    /// Plays an NFT's audio clip through an AudioSource on the NFT's object.
    /// </summary>
    public class AudioStreamer : DataArrayBasedMedia
    {
        public AudioSource audioSource;
        public AudioClip audioClip;

        public override void InitDisplay(NFTData nftData)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
        }

        public override void Play(string playInfo = "")
        {
            if (audioSource != null)
            {
                audioSource.Play();
            }
        }

        public override void Stop()
        {
            if (audioSource != null)
            {
                audioSource.Stop();
            }
        }
    }
}
