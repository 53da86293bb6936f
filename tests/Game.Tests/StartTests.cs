/*
 * Boots the whole game and checks the gallery set up behind the loading scene. It expects ten
 * frames keyed by FrameID, each media kind shown on its frame, and the coming-soon card on F8. It
 * also expects the start menu open with the game paused.
 */
using System.Linq;
using NFTStreaming;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void Boot_loads_the_gallery_behind_the_loading_scene_then_opens_the_start_menu()
        {
            Boot();

            // ToDictionary throws when two frames share a FrameID, so this line also proves the
            // IDs are unique.
            var frames = Find<NFTStreamManager>().NFTDataList.ToDictionary(n => n.FrameID);
            Assert.Equal(10, frames.Count);
            // Shown reads the main texture of a frame's shared material, so the F1 check concerns
            // the displayed image.
            Texture Shown(string id) => frames[id].GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
            Assert.Equal(8, Shown("F1").width);
            Assert.Equal(8, frames["F3:2"].Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture.width);
            Assert.NotNull(frames["F2"].GetComponent<GifStreamer>());
            Assert.NotNull(frames["F4"].GetComponent<WebPStreamer>());
            Assert.Equal(800, frames["F5"].GetComponent<AudioStreamer>().audioClip.samples);
            Assert.True(frames["F6"].GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying);
            Assert.Equal("9", frames["F7"].TokenID);
            Assert.Same(Find<NFTStreamManager>().nftImageComingSoonCard, Shown("F8"));
            Assert.Equal("LoaderScene", GameManagerLoader());
            Assert.True(Find<MainMenuController>().MainMenuCanvas.enabled);
            Assert.True(PauseManager.paused);
            NoScriptErrors();
        }

        static string GameManagerLoader() => SavingSystem.GameManager.Instance.LoaderLevel;
    }
}
