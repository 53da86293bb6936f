using System;
using System.IO;
using System.Linq;
using Museum;
using NFTStreaming;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GalleryTests : GameTest
    {
        static NFTEntry Entry(string token, string url, string format = "Square", string animation = "") => new NFTEntry
        {
            TokenID = token, frameFormat = format, urlImage = url, urlAnimation = animation, urlPage = url + "/page",
            urlCollection = "c", CollectionName = "c", Author = "a",
            nftAttributes = new[] { new KeyAttributePair("Title " + token, "", "", "-1") },
        };

        static FloorEntry Floor(string frame, string token, string collection = "c", string format = "Square") =>
            new FloorEntry { FrameID = frame, TokenID = token, Collection = collection, FrameFormat = format };

        void WriteEntries(FloorEntry[] floor, NFTEntry[] entries, string level = "Test") =>
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, $"NFTEntriesFile{level}.json"),
                JsonUtility.ToJson(new NFTEntries { floorEntries = floor, nftEntries = entries }));

        [Fact]
        public void Every_frame_downloads_through_the_balancer_never_more_than_the_limit_at_once()
        {
            ServeMedia();
            var frames = Enumerable.Range(1, 6).Select(i => ($"P{i}", "Square")).ToArray();
            WriteEntries(frames.Select(f => Floor(f.Item1, "t" + f.Item1)).ToArray(),
                frames.Select(f => Entry("t" + f.Item1, MediaUrl + "art.png")).ToArray());
            NFTStreamManager gallery = null;
            Load(() =>
            {
                gallery = Scenes.Gallery(frames, "Test");
                gallery.MaxNumOfNftDownloadAtOnce = 2;
            });
            int finished = 0, most = 0;
            gallery.NFTsFinishedDownloading += () => finished++;

            Assert.True(Host.RunUntil(() => { most = Math.Max(most, gallery.loader.ActiveRequests); return finished > 0; }, 10));

            Assert.Equal(2, most);
            Assert.False(gallery.LoadingInProgress);
            Assert.All(gallery.NFTDataList, nft =>
            {
                var texture = nft.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture;
                Assert.Equal(8, texture.width);
                Assert.Same(texture, nft.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
            });
            NoScriptErrors();
        }
    }
}
