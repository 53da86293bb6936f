/*
 * Checks how the gallery manager turns floor entries and NFT entries into frame data, downloads
 * their media, and places that media on renderers and streamers. Each test either writes an
 * entries JSON into the streaming assets folder or builds NFTEntries in memory. It then builds a
 * gallery scene with Scenes.Gallery. From there it either lets the gallery run under Host, or
 * disables it through Stopped and calls its loading methods directly. Media tests start the media
 * host first, so entry urls point at files under MediaUrl. Several tests end with NoScriptErrors,
 * so an exception thrown during any frame fails them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Museum;
using NFTStreaming;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class GalleryTests : GameTest
    {
        /// <summary>
        /// The page url is the image url plus "/page", collection and author are fixed to "c" and
        /// "a", and the single attribute has the label "Title " plus the token under the key "-1".
        /// Floor_layout reads these values back to check that every field is copied.
        /// </summary>
        static NFTEntry Entry(string token, string url, string format = "Square", string animation = "") => new NFTEntry
        {
            TokenID = token, frameFormat = format, urlImage = url, urlAnimation = animation, urlPage = url + "/page",
            urlCollection = "c", CollectionName = "c", Author = "a",
            nftAttributes = new[] { new KeyAttributePair("Title " + token, "", "", "-1") },
        };

        /// <summary>
        /// An empty token in a floor entry is how the C frame in Floor_layout asks to be filled
        /// from its collection rather than from a fixed token.
        /// </summary>
        static FloorEntry Floor(string frame, string token, string collection = "c", string format = "Square") =>
            new FloorEntry { FrameID = frame, TokenID = token, Collection = collection, FrameFormat = format };

        /// <summary>
        /// The file name carries the level, so the level passed here must match the one given to
        /// Scenes.Gallery ("Test" by default in both places), or the gallery finds no file.
        /// </summary>
        void WriteEntries(FloorEntry[] floor, NFTEntry[] entries, string level = "Test") =>
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, $"NFTEntriesFile{level}.json"),
                JsonUtility.ToJson(new NFTEntries { floorEntries = floor, nftEntries = entries }));

        [Fact]
        public void Every_frame_downloads_through_the_balancer_never_more_than_the_limit_at_once()
        {
            ServeMedia();
            // The six frames all show the same art.png, so every download is the same small
            // request and only the concurrency limit shapes the timing.
            var frames = Enumerable.Range(1, 6).Select(i => ($"P{i}", "Square")).ToArray();
            WriteEntries(frames.Select(f => Floor(f.Item1, "t" + f.Item1)).ToArray(),
                frames.Select(f => Entry("t" + f.Item1, MediaUrl + "art.png")).ToArray());
            NFTStreamManager gallery = null;
            Load(() =>
            {
                gallery = Scenes.Gallery(frames, "Test");
                // The limit is set in the scene build action, before the gallery has run any
                // frame.
                gallery.MaxNumOfNftDownloadAtOnce = 2;
            });
            int finished = 0, most = 0;
            gallery.NFTsFinishedDownloading += () => finished++;

            // The lambda samples loader.ActiveRequests every frame and keeps the peak. It stops at
            // the first NFTsFinishedDownloading, and the assert fails if that does not come within
            // the limit of 10.
            Assert.True(Host.RunUntil(() => { most = Math.Max(most, gallery.loader.ActiveRequests); return finished > 0; }, 10));

            // The peak must be exactly 2. With six frames and a limit of 2, the balancer is
            // expected to fill both slots, so both a lower and a higher peak fail.
            Assert.Equal(2, most);
            Assert.False(gallery.LoadingInProgress);
            Assert.All(gallery.NFTDataList, nft =>
            {
                var texture = nft.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture;
                // The served art.png is expected to be 8 pixels wide.
                Assert.Equal(8, texture.width);
                // Assert.Same requires the stored texture object itself on the material, not an
                // equal copy.
                Assert.Same(texture, nft.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
            });
            NoScriptErrors();
        }

        /// <summary>A gallery that is not started: the tests drive it.</summary>
        static NFTStreamManager Stopped(params (string id, string format)[] frames)
        {
            NFTStreamManager gallery = null;
            // The gallery is disabled inside the build action, before it runs any frame, so only
            // the calls a test makes load data.
            Load(() => (gallery = Scenes.Gallery(frames, "Test")).enabled = false);
            return gallery;
        }

        /// <summary>
        /// Looks a frame up by its FrameID through GetNFTData, so assertions stay independent of
        /// list order.
        /// </summary>
        static NFTData Frame(NFTStreamManager gallery, string id) => gallery.NFTDataList.GetNFTData(id);

        [Fact]
        public void Floor_layout_places_tokens_groups_and_collection_frames()
        {
            // G:1 and G:2 have no matching scene frame, and K reuses token t1. Entries t5 and t7
            // match no floor entry and are there to give the C lookup more than one candidate.
            WriteEntries(
                new[] { Floor("A", "t1"), Floor("G", "t2"), Floor("G:1", "t3"), Floor("G:2", "t4"), Floor("C", "", "c", "Card"), Floor("K", "t1") },
                new[] { Entry("t1", "http://x/1.png"), Entry("t2", "http://x/2.png"), Entry("t3", "http://x/3.png"), Entry("t4", "http://x/4.png"),
                        Entry("t5", "http://x/5.png"), Entry("t6", "http://x/6.png", "Card"), Entry("t7", "http://x/7.png", "Card") });
            NFTStreamManager gallery = null;
            Load(() =>
            {
                // The scene has only four frames. The assert below expects six, with G:1 and G:2
                // inserted right after G.
                gallery = Scenes.Gallery(new[] { ("A", "Square"), ("G", "Square"), ("C", "Card"), ("K", "Square") }, "Test");
                // A FrameDataGroup on G marks it as a group head, which is what lets the G:1 and
                // G:2 floor entries become frames.
                gallery.NFTDataList[1].gameObject.AddComponent<FrameDataGroup>();
                // K's preset image url is expected to survive loading, while its token still comes
                // from the t1 floor entry.
                gallery.NFTDataList[3].URLImage = "http://x/set-in-editor.png";
            });

            Assert.Equal(new[] { "A", "G", "G:1", "G:2", "C", "K" }, gallery.NFTDataList.Select(n => n.FrameID));
            Assert.Equal(("http://x/1.png", "t1", "a", "c"), (Frame(gallery, "A").URLImage, Frame(gallery, "A").TokenID, Frame(gallery, "A").Author, Frame(gallery, "A").CollectionName));
            Assert.Equal("Title t1", Frame(gallery, "A").Attributes.Single().Label);
            Assert.Equal("http://x/4.png", Frame(gallery, "G:2").URLImage);
            var group = gallery.NFTFrameGroups.Single();
            // The head frame's group entry may have no NFTData set, so the id falls back to the
            // NFTData component on the same object.
            Assert.Equal(new[] { "G", "G:1", "G:2" }, group.Frames.Select(f => f.NFTData == null ? f.GetComponent<NFTData>().FrameID : f.NFTData.FrameID));
            Assert.Equal(new[] { 0, 1, 2 }, group.Frames.Select(f => f.index));
            // C has no token and the format "Card". It is expected to get t6, the first Card entry
            // in collection "c", ahead of t7.
            Assert.Equal("t6", Frame(gallery, "C").TokenID);
            Assert.Equal(("http://x/set-in-editor.png", "t1"), (Frame(gallery, "K").URLImage, Frame(gallery, "K").TokenID));
            NoScriptErrors();
        }

        [Fact]
        public void Attributes_are_matched_by_key_and_replaced_only_with_the_override()
        {
            var gallery = Stopped(("A", "Square"));
            var nft = gallery.NFTDataList[0];
            // Both the editor title and the JSON title below use the key "-1", so they compete for
            // the same slot.
            nft.Attributes.Add(new KeyAttributePair("Editor title", "", "", "-1"));
            var entry = Entry("t1", "http://x/1.png");
            entry.nftAttributes = new[] { new KeyAttributePair("Json title", "", "", "-1"), new KeyAttributePair("Colour", "Red", "5%", "1") };

            gallery.ApplyJsonEntryToNFTData(entry, nft);
            // Without the override, the editor's "-1" attribute is kept and only the new key "1"
            // (Colour) is appended.
            Assert.Equal(new[] { "Editor title", "Colour" }, nft.Attributes.Select(a => a.Label));

            gallery.OverrideEditorNFTDataAttributes = true;
            gallery.ApplyJsonEntryToNFTData(entry, nft);
            // With the override set, the JSON attribute replaces the editor one in its place, and
            // Colour is not duplicated.
            Assert.Equal(new[] { "Json title", "Colour" }, nft.Attributes.Select(a => a.Label));
        }

        [Fact]
        public void Invalid_entries_formats_without_a_token_childless_groups_and_a_missing_file_leave_frames_empty()
        {
            var gallery = Stopped(("A", "Square"), ("W", "Wide"), ("G", "Square"));
            gallery.NFTDataList[2].gameObject.AddComponent<FrameDataGroup>();
            // No entries are passed and no NFTEntriesFileTest.json was written, so every frame is
            // expected to stay with an empty image url.
            gallery.LoadDataFromJsonEntriesToNFTData(gallery.NFTDataList, gallery.NFTFrameGroups);
            Assert.All(gallery.NFTDataList, n => Assert.Equal("", n.URLImage));

            var noPage = Entry("t1", "http://x/1.png");
            // An entry without a page url is treated as invalid, so frame A stays empty even
            // though its token matches.
            noPage.urlPage = "";
            var entries = new NFTEntries
            {
                floorEntries = new[] { Floor("A", "t1"), Floor("W", "", "c", "Wide"), Floor("G", "t2") },
                nftEntries = new[] { noPage, Entry("t2", "http://x/2.png"), Entry("t3", "http://x/3.png") },
            };
            gallery.LoadDataFromJsonEntriesToNFTData(gallery.NFTDataList, gallery.NFTFrameGroups, entries);

            Assert.Equal(("", "", "http://x/2.png"), (Frame(gallery, "A").URLImage, Frame(gallery, "W").URLImage, Frame(gallery, "G").URLImage));
            // G is a group head, but there are no G:n floor entries, so no frames are added and
            // the group holds only its head.
            Assert.Equal(3, gallery.NFTDataList.Count);
            Assert.Single(gallery.NFTFrameGroups.Single().Frames);
        }

        [Fact]
        public void The_WebGL_path_fetches_the_floor_layout_from_a_url()
        {
            ServeMedia();
            // Pointing streamingAssetsPath at the media host makes the WebGL loader fetch the JSON
            // over HTTP, from the file written into MediaFolder.
            Application.streamingAssetsPath = MediaUrl.TrimEnd('/');
            File.WriteAllText(Path.Combine(MediaFolder, "NFTEntriesFileTest.json"),
                JsonUtility.ToJson(new NFTEntries { floorEntries = new[] { Floor("A", "t1") }, nftEntries = new[] { Entry("t1", MediaUrl + "art.png") } }));
            var gallery = Stopped(("A", "Square"));
            int downloaded = 0;
            gallery.NFTDownloaded += () => downloaded++;

            // The gallery is disabled, so the WebGL coroutine is started by hand.
            gallery.StartCoroutine(gallery.loadNFTStreamingAssetsWebGL());

            Assert.True(Host.RunUntil(() => downloaded == 1, 10));
            Assert.Equal("t1", gallery.NFTDataList[0].TokenID);
        }

        [Fact]
        public void Media_lands_on_renderers_and_streamers_by_type()
        {
            ServeMedia();
            // There are six frames but only five floor entries, so E gets no token and is expected
            // to keep the wide coming-soon texture.
            var frames = new[] { ("P", "Square"), ("G", "Square"), ("W", "Wide"), ("S", "Square"), ("V", "Wide"), ("E", "Wide") };
            WriteEntries(frames.Take(5).Select(f => Floor(f.Item1, "t" + f.Item1)).ToArray(), new[]
            {
                Entry("tP", MediaUrl + "art.png"), Entry("tG", MediaUrl + "anim.gif"), Entry("tW", MediaUrl + "anim.webp"),
                Entry("tS", MediaUrl + "art.png", "Square", MediaUrl + "tone.wav"), Entry("tV", MediaUrl + "art.png", "Wide", MediaUrl + "clip.mp4"),
            });
            NFTStreamManager gallery = null;
            Load(() =>
            {
                gallery = Scenes.Gallery(frames, "Test");
                // W is scaled to 2 on x. For WebP the loader is expected to flip y, which gives
                // (2, -1, 1).
                gallery.NFTDataList[2].transform.localScale = new Vector3(2, 1, 1);
                var picture = gallery.NFTDataList[0];
                // The placeholder sprite uses 100 pixels per unit. The asserts below expect the
                // replacement sprites built from the downloaded art to keep that value.
                var placeholder = Sprite.Create(Scenes.Blank(), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100);
                picture.gameObject.AddComponent<SpriteRenderer>().sprite = placeholder;
                picture.gameObject.AddComponent<Image>().sprite = placeholder;
            });
            int downloaded = 0, finished = 0;
            gallery.NFTDownloaded += () => downloaded++;
            gallery.NFTsFinishedDownloading += () => finished++;

            // The finished event alone is not enough here: the loop also waits until the WebP
            // streamer is playing and the GIF has a texture on its material. The extra half second
            // that follows lets the other media settle.
            Assert.True(Host.RunUntil(() => finished == 1 && Frame(gallery, "W").GetComponent<WebPStreamer>()?.IsPlaying == true
                                            && Frame(gallery, "G").GetComponent<MeshRenderer>().sharedMaterial.mainTexture != null, 10));
            Host.Run(0.5f);

            var p = Frame(gallery, "P");
            var art = p.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture;
            Assert.Same(art, p.GetComponent<SpriteRenderer>().sprite.texture);
            Assert.Same(art, p.GetComponent<Image>().sprite.texture);
            Assert.Same(art, p.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
            Assert.Equal(100f, p.GetComponent<SpriteRenderer>().sprite.pixelsPerUnit);

            var gif = Frame(gallery, "G");
            var gifStreamer = gif.GetComponent<GifStreamer>();
            // The decoded GIF is kept in the frame's native dataArray and is not playing yet; its
            // first pixel is expected to be white.
            Assert.Equal((MediaTypes.GIF, true), (gif.MediaType, gif.dataArray.IsCreated));
            Assert.Null(gifStreamer.playCoroutine);
            Assert.Equal(new Color32(255, 255, 255, 255), ((Texture2D)gif.GetComponent<MeshRenderer>().sharedMaterial.mainTexture).GetPixels32()[0]);
            gifStreamer.Play();
            var seen = new HashSet<byte>();
            // HashSet.Add is true only for a red value not yet seen, so the loop stops when the
            // second distinct value appears, or after 2.
            Host.RunUntil(() => seen.Add(((Texture2D)gif.GetComponent<MeshRenderer>().sharedMaterial.mainTexture).GetPixels32()[0].r) && seen.Count == 2, 2);
            Assert.Equal(2, seen.Count);
            gifStreamer.Stop();
            Assert.Null(gifStreamer.playCoroutine);

            Assert.Equal(MediaTypes.WEBP, Frame(gallery, "W").MediaType);
            Assert.Equal(new Vector3(2, -1, 1), Frame(gallery, "W").transform.localScale);
            Assert.NotNull(Frame(gallery, "W").GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
            // tone.wav is expected to load as a clip with 800 samples.
            Assert.Equal(800, Frame(gallery, "S").GetComponent<AudioSource>().clip.samples);
            var video = Frame(gallery, "V").GetComponent<VideoPlayer>();
            Assert.Equal((MediaUrl + "clip.mp4", true, true), (video.url, video.isLooping, video.isPlaying));
            Assert.Same(gallery.nftImageComingSoonWide, Frame(gallery, "E").GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
            // Five frames have entries, so five download events are expected; E has none.
            Assert.Equal(5, downloaded);

            gallery.CleanUpArrayData(gif);
            // A component removed with Destroy is only gone after the frame ends, so one frame
            // runs before the check.
            Host.Frame();
            Assert.Null(gif.GetComponent<GifStreamer>());
            Assert.Equal((false, MediaTypes.TEXTURE), (gif.dataArray.IsCreated, gif.MediaType));
            NoScriptErrors();
        }

        [Fact]
        public void Editor_play_starts_a_prepared_video_at_once_and_a_stopped_one_once_prepared()
        {
            NFTData frame = null;
            // The animation url is relative and the frame is not part of a gallery, so only the
            // VideoStreamer acts on it.
            Load(() => frame = Scenes.Frame("V", "Wide", "Test", Vector3.zero));
            frame.URLAnimation = "clip.mp4";
            var streamer = frame.gameObject.AddComponent<VideoStreamer>();
            streamer.InitDisplay(frame);
            Host.Frame();
            Assert.True(streamer.videoPlayer.isPrepared);

            // The player is already prepared, so play is expected to start at once.
            streamer.PlayOnGUIEditor();
            Assert.True(streamer.videoPlayer.isPlaying);
            streamer.videoPlayer.Stop();
            // After Stop, play is expected to start only once the player is prepared again, which
            // takes one frame here.
            streamer.PlayOnGUIEditor();
            Host.Frame();
            Assert.True(streamer.videoPlayer.isPlaying);
        }

        [Fact]
        public void Unlisted_and_failing_urls_are_given_up_without_a_download_event()
        {
            ServeMedia();
            // notes.txt is served successfully but is not an image, which tests a decode failure
            // as opposed to the 404 from missing.png.
            File.WriteAllText(Path.Combine(MediaFolder, "notes.txt"), "not an image");
            WriteEntries(new[] { Floor("U", "tU"), Floor("M", "tM"), Floor("T", "tT") }, new[]
            {
                Entry("tU", "http://elsewhere.invalid/art.png"), Entry("tM", MediaUrl + "missing.png"), Entry("tT", MediaUrl + "notes.txt"),
            });
            NFTStreamManager gallery = null;
            Load(() => gallery = Scenes.Gallery(new[] { ("U", "Square"), ("M", "Square"), ("T", "Square") }, "Test"));
            int downloaded = 0, finished = 0;
            gallery.NFTDownloaded += () => downloaded++;
            gallery.NFTsFinishedDownloading += () => finished++;

            Assert.True(Host.RunUntil(() => finished == 1, 10));

            // A host outside the served list gets no NFT_IMAGE entry at all, while failed
            // downloads below get an entry with a null texture.
            Assert.Null(Frame(gallery, "U").Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE));
            Assert.All(new[] { "M", "T" }, id => Assert.True(Frame(gallery, id).IsDataArray));
            Assert.All(new[] { "M", "T" }, id => Assert.Null(Frame(gallery, id).Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture));
            // The finished event still fires once, but no per-frame download event is raised for
            // any failure.
            Assert.Equal(0, downloaded);
            NoScriptErrors();
        }

        [Fact]
        public void Copies_get_their_own_materials_and_the_originals_get_their_textures_back()
        {
            var gallery = Stopped(("A", "Square"), ("B", "Wide"));
            var sprite = gallery.NFTDataList[1];
            // Only B has a SpriteRenderer; the scale asserts below expect the same copy scale for
            // both frames anyway.
            sprite.gameObject.AddComponent<SpriteRenderer>();
            // Each original material gets its own blank texture, and the list keeps these so the
            // copies and the restore can be compared against them.
            var originals = gallery.NFTDataList.Select(n => n.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = Scenes.Blank()).ToList();
            var root = new GameObject("Copies");

            var copies = gallery.DeepCopyOfNFTDataList(root);
            var single = gallery.NFTDataList[0].DeepCopyNFTData(root);

            Assert.All(copies, c => Assert.Same(root.transform, c.transform.parent));
            // A copy must not share its material with the original, so changes on a copy cannot
            // reach the gallery.
            Assert.NotSame(gallery.NFTDataList[0].GetComponent<MeshRenderer>().sharedMaterial, copies[0].GetComponent<MeshRenderer>().sharedMaterial);
            Assert.Equal(gallery.NFTDataList[0].transform.position, copies[0].transform.position);
            // Copies, whether made from the list or one at a time, are expected at a uniform scale
            // of 0.166.
            Assert.Equal(new Vector3(0.166f, 0.166f, 0.166f), copies[1].transform.localScale);
            Assert.Equal(new Vector3(0.166f, 0.166f, 0.166f), single.transform.localScale);
            // The originals are expected back in list order, read through the copies under root.
            Assert.Equal(originals, gallery.GetOriginalTexturesOnNFTDataList(root));

            gallery.NFTDataList.ForEach(n => n.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = null);
            gallery.RestoreOriginalTexturesOnNFTDataList(originals.Cast<Texture2D>().ToList());
            Assert.Equal(originals, gallery.NFTDataList.Select(n => n.GetComponent<MeshRenderer>().sharedMaterial.mainTexture));
        }
    }
}
