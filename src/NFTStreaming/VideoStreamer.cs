/*
 * Plays an NFT's animation URL through a VideoPlayer on the same object. InitDisplay takes the
 * NFTData, finds or adds a looping VideoPlayer, and points it at URLAnimation with audio routed
 * through an AudioSource. It prepares the player when a Renderer is present. PlayOnGUIEditor
 * reruns that setup in the editor and plays once preparation completes. DisplayTexture prefers the
 * NFT's still image, and CleanUp stops and destroys the player.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.Rendering;

namespace NFTStreaming { 
    public class VideoStreamer : DataArrayBasedMedia {
        NFTData nftData;
        public string VideoUrl = "";
        public VideoPlayer videoPlayer;
        
         
        /// <summary>
        /// Acts only when no VideoPlayer exists yet. An object with an Image or RawImage but no
        /// MeshRenderer is forced to RenderTexture mode; otherwise the given mode is used. The
        /// player added here is held in a local, so the videoPlayer field is filled later by
        /// InitDisplay.
        /// </summary>
        public void SetVideoRendererMode(VideoRenderMode renderMode = VideoRenderMode.MaterialOverride) {
            if (GetComponent<VideoPlayer>() == null ) { 
                var videoPlayer = gameObject.AddComponent<VideoPlayer>();
                videoPlayer.isLooping = true;
                if (GetComponent<MeshRenderer>() != null || GetComponent<UnityEngine.UI.Image>() != null || GetComponent<UnityEngine.UI.RawImage>() != null) {
                    if (GetComponent<MeshRenderer>() == null) {
                       renderMode = VideoRenderMode.RenderTexture;
                    }
                }
                videoPlayer.renderMode = renderMode;
            }        
        }
        public override void InitDisplay(NFTData nFTData ) {
            nftData = nFTData;
            videoPlayer = GetComponent<VideoPlayer>();
            if (videoPlayer == null) {                
                videoPlayer = gameObject.AddComponent<VideoPlayer>();
                videoPlayer.isLooping = true;
            }
            VideoUrl = nftData.URLAnimation;
            videoPlayer.url = VideoUrl;
            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            videoPlayer.EnableAudioTrack(0, true);
            // Preparation starts only on objects with a renderer, and only when the player is not
            // already prepared.
            if (!videoPlayer.isPrepared && GetComponent<Renderer>() != null)
                videoPlayer.Prepare();    
            // In edit mode the NFT is flagged as data-array media straight away.
            if (!Application.isPlaying) {
                nftData.IsDataArray = true;
            }            
        }
        public override Texture2D DisplayTexture() {
            // Returns the NFT_IMAGE texture from the NFT's images when one exists, otherwise
            // textureToDisplay.
            if (nftData != null && nftData.Images != null && nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE) != null  ) {
                return nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture;
            }
            return textureToDisplay;
        }
        public Texture2D ToTexture2D(RenderTexture rTex) {
            // The result takes the render texture's size; the pixels come from the currently
            // active render target.
            Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Set while an editor prepare is pending, so repeated PlayOnGUIEditor calls do not restart
        /// setup before the prepared handler runs.
        /// </summary>
        bool editorIsPreparing = false; 
        public override void PlayOnGUIEditor() { 

            if (videoPlayer == null) {
                return;
            }
            if (GetComponent<MeshRenderer>() != null)
            {
                // Runs only when the player is idle. MaterialOverride is set before InitDisplay so
                // the video draws onto the mesh material.
                if (!videoPlayer.isPlaying && !editorIsPreparing)
                {
                    videoPlayer.renderMode = VideoRenderMode.MaterialOverride;

                    InitDisplay(nftData);

                    editorIsPreparing = true;
                    // prepare and play; the handler removes itself, and runs at once when the
                    // player is already prepared
                    VideoPlayer.EventHandler prepared = null;
                    prepared = (VideoPlayer videoPlayer) => {
                        videoPlayer.prepareCompleted -= prepared;
                        videoPlayer.Play();
                        nftData.IsDataArray = true;
                        editorIsPreparing = false;
                    };
                    videoPlayer.prepareCompleted += prepared;
                    if (videoPlayer.isPrepared) prepared(videoPlayer);
                }
            }
        }
        
        public override void CleanUp() {
            if (videoPlayer != null) {
                videoPlayer.Stop();
                // Uses Destroy at runtime and DestroyImmediate in edit mode, where Destroy is not
                // allowed.
                if (Application.isPlaying) {
                    Destroy(videoPlayer);
                }
                else {
                    DestroyImmediate(videoPlayer);
                }                
            }

        }
        private void OnDestroy() {
            CleanUp();
        }
    }
}
