/*
 * Tests inspecting artworks. Looking at a tagged frame through the player's raycast highlights it,
 * and a click opens the spec card that matches its tag and pauses the game. The display controller
 * fills the card's images, QR code, attributes and links. LoadRoom builds a small room with given
 * artworks and resumes play, while OpenCard instead plays the full boot with the shipped
 * Playground gallery and clicks a frame there. Raycast and Display are reached through the pause
 * manager that either path stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Museum;
using NFTStreaming;
using SavingSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class InspectTests : GameTest
    {
        /// <summary>
        /// Set by LoadRoom or OpenCard. Raycast and Display read through it, so they can only be
        /// used after one of these has run.
        /// </summary>
        PauseManager pause;
        MusicController areaMusic;
        NFTPanelsRaycast Raycast => pause.mainMenu.nftRaycastObject;
        NFTDisplayController Display => Raycast.NFTDisplayControllerInstance;

        /// <summary>The player (camera at 0,1.5,0 looking along +z), menus, cards, area music and the given artworks; playing.</summary>
        void LoadRoom(Action artworks)
        {
            Load(() =>
            {
                // The component returned by BootObjects is disabled, so it does not act during
                // these scenes.
                Scenes.BootObjects().enabled = false;
                var music = Scenes.Add<MusicManager>("MusicManager");
                areaMusic = Scenes.Add<MusicController>("AreaMusic", music);
                areaMusic.source = Scenes.Sound("AreaMusicSource", areaMusic, 60);
                music.musicControllers.Add(areaMusic);
                pause = Scenes.PauseAndMenu(Scenes.Player());
                Scenes.Cards(pause);
                artworks();
            });
            // Resuming after the build lets the raycast react. The close checks expect
            // PauseManager.paused to return to false.
            pause.ResumeGame();
        }

        static NFTData Artwork(string id, string tag = "InteractiveObject", float x = 0, string format = "Wide")
        {
            // The frame sits 3 m ahead at eye height 1.5, so the camera at (0, 1.5, 0) looking
            // along +z hits it only when x is 0.
            var nft = Scenes.Frame(id, format, "Test", new Vector3(x, 1.5f, 3));
            nft.tag = tag;
            nft.URLImage = $"http://x/{id}.png";
            nft.URLPage = $"http://x/page/{id}";
            nft.URLCollection = "http://x/collection";
            // The attribute keys map to card slots: "-1" is the title and "0" the description. Key
            // "7" has no slot, so the card must ignore it without error.
            nft.Images.Add(new KeyTexturePair(TextureKeys.NFT_IMAGE) { Texture = Scenes.Blank() });
            nft.Attributes.Add(new KeyAttributePair("Title " + id, "", "", "-1"));
            nft.Attributes.Add(new KeyAttributePair("Description", "About " + id, "", "0"));
            nft.Attributes.Add(new KeyAttributePair("Extra", "No slot for this key", "", "7"));
            return nft;
        }

        static void Group(params NFTData[] frames)
        {
            // The group takes its id from the first frame. Every member gets a FrameDataGroup
            // holding its position, the shared group and its own NFTData, which is what next and
            // previous walk.
            var group = new FrameGroup { FrameGroupID = frames[0].FrameID, Frames = new List<FrameDataGroup>() };
            for (int i = 0; i < frames.Length; i++)
            {
                var member = frames[i].gameObject.AddComponent<FrameDataGroup>();
                (member.index, member.FrameGroup, member.NFTData) = (i, group, frames[i]);
                group.Frames.Add(member);
            }
        }

        [Fact]
        public void Looking_at_an_artwork_highlights_it_and_a_click_opens_its_card_until_closed()
        {
            NFTData art = null;
            LoadRoom(() => art = Artwork("A"));
            var highlight = art.GetComponentInChildren<Animator>();
            var crosshair = Scenes.Get<Image>(Raycast, "crosshair");

            // One frame is enough for the raycast to hit A and set the highlight and the cyan
            // crosshair.
            Host.Frame();
            Assert.True(highlight.GetBool("SelectableItem"));
            Assert.Equal(Color.cyan, crosshair.color);

            Click();
            // The card's open animation is waited out before its state is read.
            Host.Run(0.7f);
            var card = Raycast.NFTSpecControllerInstance;
            Assert.True(card.NFTCanvas.enabled);
            Assert.True(card.canvasAnimator.GetBool("canvasEnabled"));
            // A Wide artwork is expected to set thumbnailFormat to 1.
            Assert.Equal(1, card.canvasAnimator.GetInteger("thumbnailFormat"));
            Assert.False(Raycast.enabled);
            Assert.True(PauseManager.paused);
            Assert.Same(art.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture, Display.UIImages.GetKeyRawImagePair(TextureKeys.NFT_IMAGE).RawImage.texture);
            // The QR code is expected as a 64-pixel-wide texture.
            Assert.Equal(64, Display.UIImages.GetKeyRawImagePair(TextureKeys.QR_BARCODE).RawImage.texture.width);
            Assert.Equal(("Title A", "About A"), (Display.UIAttributes.GetKeyTextAttribute("-1").Label.text, Display.UIAttributes.GetKeyTextAttribute("0").Info.text));
            Assert.Equal(("http://x/page/A", "http://x/collection"), (Display.URLOpener.URL, Display.URLCollection.text));
            // Opening one card is expected to advance the NFT master achievement by one step.
            Assert.Equal(1, AchievementManager.CurrentStep(AchievementManager.Index.NFTMASTER));

            card.CLoseNFTCanvas();
            Host.Run(1.2f);
            Assert.False(PauseManager.paused);
            Assert.False(card.NFTCanvas.enabled);
            Assert.True(Raycast.enabled);

            // Turning 90 degrees points the ray along +x, away from A, so the highlight and
            // crosshair must reset.
            pause.mainMenu.hero.transform.rotation = Quaternion.Euler(0, 90, 0);
            Host.Frame();
            Assert.False(highlight.GetBool("SelectableItem"));
            Assert.Equal(Color.white, crosshair.color);
            NoScriptErrors();
        }

        [Fact]
        public void Each_tag_opens_its_own_card_and_counts_once_for_nft_master()
        {
            NFTData music = null;
            LoadRoom(() => music = Artwork("M", "InteractiveMusicObject"));

            Click();
            Host.Run(0.7f);
            // The music tag opens only the music card, and its display controller receives the
            // clicked artwork.
            Assert.Equal((false, true, false), (Raycast.NFTSpecControllerInstance.NFTPick, Raycast.NFTMusicSpecControllerInstance.NFTPick, Raycast.NFTGifSpecControllerInstance.NFTPick));
            Assert.Same(music, Raycast.NFTMusicDisplayControllerInstance.nftData);

            Raycast.NFTMusicSpecControllerInstance.CLoseNFTCanvas();
            // Calling ShowSpecsCard right after closing is expected not to reopen the card or keep
            // the game paused.
            Raycast.NFTMusicSpecControllerInstance.ShowSpecsCard();
            Host.Run(1.2f);
            Assert.False(Raycast.NFTMusicSpecControllerInstance.NFTCanvas.enabled || PauseManager.paused);
            music.tag = "InteractiveGifObject";
            Click();
            Host.Run(0.7f);
            Assert.True(Raycast.NFTGifSpecControllerInstance.NFTPick);
            // Inspecting the same artwork again under another tag leaves the achievement at its
            // first step.
            Assert.Equal(1, AchievementManager.CurrentStep(AchievementManager.Index.NFTMASTER));
            NoScriptErrors();
        }

        [Fact]
        public void The_qr_code_takes_the_frame_colours_and_logo_and_an_empty_image_url_shows_a_cleared_card()
        {
            NFTData art = null;
            LoadRoom(() => art = Artwork("A"));
            art.FrameData.QRForegroundColor = Color.red;
            art.FrameData.QRBackgroundColor = Color.blue;
            var logo = Scenes.Blank(8, 8);
            logo.SetPixels32(Enumerable.Repeat(new Color32(0, 255, 0, 255), 64).ToArray());
            art.Images.Add(new KeyTexturePair(TextureKeys.QR_LOGO) { Texture = logo });

            Display.ShowUI(art);
            var qr = (Texture2D)Display.UIImages.GetKeyRawImagePair(TextureKeys.QR_BARCODE).RawImage.texture;
            var pixels = qr.GetPixels32();
            // Both the centre and a point 4 pixels off it are expected to show the green logo, so
            // the logo covers the middle of the 64-pixel code.
            Assert.Equal(Color.green, qr.GetPixel(32, 32));
            Assert.Equal(Color.green, qr.GetPixel(28, 28));
            Assert.Contains(new Color32(255, 0, 0, 255), pixels);
            Assert.Contains(new Color32(0, 0, 255, 255), pixels);
            // Artwork defines no key "1", so that slot is expected to be cleared rather than keep
            // old text.
            Assert.Equal("", Display.UIAttributes.GetKeyTextAttribute("1").Label.text);

            art.Images.RemoveAll(i => i.Key == TextureKeys.QR_LOGO);
            // Without a QR_LOGO image on the artwork, the display's own QRLogo texture is expected
            // in the centre, here painted yellow.
            Display.QRLogo.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 0, 255), 64).ToArray());
            Display.ShowUI(art);
            Assert.Equal(new Color(1, 1, 0), ((Texture2D)Display.UIImages.GetKeyRawImagePair(TextureKeys.QR_BARCODE).RawImage.texture).GetPixel(32, 32));

            // An empty image url is expected to clear the card: no image, the default link and an
            // empty title.
            art.URLImage = "";
            Display.ShowUI(art);
            Assert.Null(Display.UIImages.GetKeyRawImagePair(TextureKeys.NFT_IMAGE).RawImage.texture);
            Assert.Equal(Display.defaultUrl, Display.URLOpener.URL);
            Assert.Equal("", Display.UIAttributes.GetKeyTextAttribute("-1").Label.text);
        }

        /// <summary>Plays the game from the start and clicks the Playground frame with that id, standing 5 m before it.</summary>
        NFTDisplayController OpenCard(string id)
        {
            pause = Play().pauseManager;
            var frame = Find<NFTStreamManager>().NFTDataList.GetNFTData(id);
            // The hero stands 5 m in front of the frame and 0.5 m below its centre, which puts the
            // eye height on the frame.
            pause.mainMenu.hero.transform.position = frame.transform.position - new Vector3(0, 0.5f, 5);
            Host.Frame();
            Click();
            // The card may still be animating open when this returns, so callers wait before
            // reading it.
            return Display;
        }

        [Fact]
        public void Next_and_previous_browse_the_playground_group_from_its_card_wrapping()
        {
            OpenCard("F3");
            Host.Run(0.7f);
            Assert.Equal(MediaUrl + "asset/3", Display.URLOpener.URL);

            // Two steps forward from asset/3 reach asset/5, and a third wraps back, so the group
            // has three members.
            Display.NextNFT();
            Display.NextNFT();
            Assert.Equal(MediaUrl + "asset/5", Display.URLOpener.URL);
            Display.NextNFT();
            Assert.Equal(MediaUrl + "asset/3", Display.URLOpener.URL);
            // Previous from the first member wraps to the last one.
            Display.PrevNFT();
            Assert.Equal(MediaUrl + "asset/5", Display.URLOpener.URL);
            Display.PrevNFT();
            Display.PrevNFT();
            Assert.Equal(MediaUrl + "asset/3", Display.URLOpener.URL);

            Raycast.NFTSpecControllerInstance.CLoseNFTCanvas();
            Host.Run(1.2f);
            Assert.False(PauseManager.paused || Raycast.NFTSpecControllerInstance.NFTCanvas.enabled);
            NoScriptErrors();
        }

        static AudioClip Tone(float hertz)
        {
            // 80000 samples at 8000 Hz give a ten-second mono sine wave at the given pitch.
            var clip = AudioClip.Create("tone", 80000, 1, 8000, false);
            clip.SetData(Enumerable.Range(0, 80000).Select(i => MathF.Sin(2 * MathF.PI * hertz * i / 8000)).ToArray(), 0);
            return clip;
        }

        [Fact]
        public void A_music_card_pauses_the_area_music_plays_the_track_and_drives_the_visualizer()
        {
            NFTData[] songs = null;
            NFTData picture = null;
            // M:2 has no AudioSource, so browsing onto it leaves nothing to play.
            LoadRoom(() => (songs, picture) = (new[] { Artwork("M", "InteractiveMusicObject"), Artwork("M:1", "InteractiveMusicObject", 5) }, Artwork("M:2", "InteractiveMusicObject", 10)));
            foreach (var song in songs) song.gameObject.AddComponent<AudioSource>().clip = Tone(125);
            Group(songs[0], songs[1], picture);
            Host.Frame();
            var card = Raycast.NFTMusicSpecControllerInstance;
            AudioSource Track(int i) => songs[i].GetComponent<AudioSource>();

            Click();
            Host.Run(0.8f);
            // Opening a music card is expected to pause the area music and start the clicked
            // track.
            Assert.False(areaMusic.source.isPlaying);
            Assert.True(Track(0).isPlaying);
            Assert.Same(Track(0), card.audioVisualizer.audioSource);
            var bars = card.audioVisualizer.GetComponentsInChildren<AudioVisualizerObject>().Select(b => b.GetComponent<RectTransform>().sizeDelta.y).ToArray();
            Assert.All(bars, h => Assert.InRange(h, card.audioVisualizer.minHeight, card.audioVisualizer.maxHeight));
            // The 125 Hz tone is expected to raise bar 2 more than 50 above bar 0.
            Assert.True(bars[2] > bars[0] + 50);

            card.Pause();
            Assert.False(Track(0).isPlaying);
            card.Play();
            Assert.True(Track(0).isPlaying);
            card.Next();
            Assert.Equal((false, true), (Track(0).isPlaying, Track(1).isPlaying));
            card.Previous();
            Assert.Equal((true, false), (Track(0).isPlaying, Track(1).isPlaying));
            // Previous from the first member wraps to M:2, which has no track, so nothing plays
            // and the visualizer loses its source.
            card.Previous();
            Assert.False(Track(0).isPlaying);
            Assert.Null(card.audioVisualizer.audioSource);
            card.Previous();
            // Stepping back to M:1 and forward again onto M:2 must stop M:1's track.
            card.Next();
            Assert.False(Track(1).isPlaying);
            Assert.Null(card.audioVisualizer.audioSource);
            card.Next();
            Assert.True(Track(0).isPlaying);

            card.CLoseNFTCanvas();
            Host.Run(1.2f);
            // Closing stops the track, clears the visualizer and lets the area music play again.
            Assert.False(Track(0).isPlaying);
            Assert.Null(card.audioVisualizer.audioSource);
            Assert.True(areaMusic.source.isPlaying);
            NoScriptErrors();
        }

        [Fact]
        public void The_playground_webp_artwork_is_mirrored_on_its_card_and_follows_its_streamer()
        {
            var display = OpenCard("F4");
            var image = display.UIImages.GetKeyRawImagePair(TextureKeys.IMAGE).RawImage;
            // The card's image is expected to be mirrored on y, as the WebP frame itself is.
            Assert.True(image.transform.localScale.y < 0);
            display.nftData.GetComponent<WebPStreamer>().Play(); // as an animation zone around the frame does
            var seen = new HashSet<Texture>();
            // Distinct textures are collected for up to 0.5; seeing two shows that the card
            // follows the streamer's frames.
            Host.RunUntil(() => seen.Add(image.texture) && seen.Count == 2, 0.5f);
            Assert.Equal(2, seen.Count);

            var picture = Find<NFTStreamManager>().NFTDataList.GetNFTData("F1");
            display.ShowUI(picture);
            Host.Run(0.5f);
            // Switching the card to a plain picture is expected to show that picture's IMAGE
            // texture.
            Assert.Same(picture.Images.GetKeyTexturePair(TextureKeys.IMAGE).Texture, image.texture);
            NoScriptErrors();
        }

        [Fact]
        public void Arrow_keys_browse_the_gallery_wrapping_and_c_shows_the_details()
        {
            NFTStreamManager gallery = null;
            CameraRayCast browser = null;
            LoadRoom(() =>
            {
                gallery = Scenes.Gallery(new[] { ("A", "Square"), ("B", "Square"), ("C", "Square") }, "Test");
                // The gallery is disabled so no loading runs. The separate browse camera walks its
                // frame list directly.
                gallery.enabled = false;
                browser = Scenes.Add<Camera>("BrowseCamera").With<CameraRayCast>();
                browser.Frames = gallery;
                browser.NFTdisplay = Display;
            });
            foreach (var nft in gallery.NFTDataList) (nft.URLImage, nft.URLPage) = ("http://x/" + nft.FrameID, "http://x/page/" + nft.FrameID);
            var streamer = gallery.NFTDataList[1].gameObject.AddComponent<AudioStreamer>();
            streamer.InitDisplay(gallery.NFTDataList[1]);
            streamer.audioSource.clip = Scenes.Clip("song", 30);
            Host.Frame();
            // Tap holds a key for one frame, then runs another frame after release so the input is
            // seen exactly once.
            void Tap(KeyCode key) { Host.Press(key); Host.Frame(); Host.Release(key); Host.Frame(); }
            var cam = browser.transform;

            Tap(KeyCode.RightArrow);
            Assert.Equal(1, browser.NFTFrameIndex);
            // Browsing places the camera 4 units in front of the frame along -z.
            Assert.Equal(gallery.NFTDataList[1].transform.position - Vector3.forward * 4, cam.position);
            Assert.True(streamer.audioSource.isPlaying);
            Tap(KeyCode.RightArrow);
            // Leaving the frame with the AudioStreamer is expected to stop its track.
            Assert.False(streamer.audioSource.isPlaying);
            Tap(KeyCode.RightArrow);
            // Right from the last frame wraps to index 0, and left from 0 wraps to 2.
            Assert.Equal(0, browser.NFTFrameIndex);
            Tap(KeyCode.LeftArrow);
            Assert.Equal(2, browser.NFTFrameIndex);

            Tap(KeyCode.C);
            Assert.True(browser.NFTDisplayShowing.IsShowing);
            Assert.Equal("http://x/page/C", Display.URLOpener.URL);
            Tap(KeyCode.DownArrow);
            // While the details are showing, the down arrow opens the shown page url instead of
            // moving.
            Assert.Equal("http://x/page/C", Application.OpenedURLs.Last());

            Tap(KeyCode.C);
            Host.Frame();
            var before = cam.position;
            Tap(KeyCode.DownArrow);
            // With the details hidden, down moves the camera back by one unit along its forward
            // and up returns it.
            Assert.Equal(before - cam.forward, cam.position);
            Tap(KeyCode.UpArrow);
            Assert.Equal(before, cam.position);
            NoScriptErrors();
        }
    }
}
