/*
 * Checks that marketplace responses become NFT entries, that request URLs and parameter lists come
 * out of a marketplace configuration, and that the remote download helpers and WebP players
 * deliver their media. Each download test starts a request against the local media server and then
 * runs game frames with Host.RunUntil until the parser reports DownloadFinished. After that it
 * asserts on the parsed entries, on the saved file or on the failure message. Owner supplies the
 * scene component that the download calls need. Market and Api build the fixed configuration
 * shared by the URL and parameter tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using Museum;
using NFTStreaming;
using NFTStreaming.MarketPlace;
using NFTStreaming.MarketPlace.Mintable;
using NFTStreaming.MarketPlace.NFTPort;
using NFTStreaming.MarketPlace.OpenSea;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MarketplaceTests : GameTest
    {
        /// <summary>
        /// Creates the manager inside Load so it lives in the loaded scene, then disables it so its
        /// own update methods do not run; it is needed only as the component passed to the download
        /// calls.
        /// </summary>
        static NFTStreamManager Owner()
        {
            NFTStreamManager owner = null;
            Load(() => (owner = Scenes.Add<NFTStreamManager>("Owner")).enabled = false);
            return owner;
        }

        [Fact]
        public void A_downloaded_OpenSea_list_becomes_nft_entries()
        {
            ServeMedia();
            var parser = new OpenSeaParser(new MarketPlace { MarketPlaceName = "OpenSea" });

            // The final false keeps the JSON in memory; passing true instead also writes it to
            // JsonFilePathName + "Downloaded.json" under the current directory.
            parser.GetMarketPlaceJson(Owner(), "<List>", new List<HeaderRequest>(), MediaUrl + "assets.json", false);
            // Gives the request up to 10 seconds of frames; without waiting, DownloadSuccessful
            // and the parsed assets would not be set yet.
            Assert.True(Host.RunUntil(() => parser.DownloadFinished, 10));
            Assert.True(parser.DownloadSuccessful);
            var entry = parser.ParseMarketAssetDataIntoNftEntryData().nftEntries.Single();

            Assert.Equal("page2", parser.RequestCursorValueForNextNFTs());
            Assert.Equal("1", entry.TokenID);
            Assert.Equal("https://opensea.io/collection/blanks", entry.urlCollection);
            // Attribute keys are ordered: the name has key -1, the description key 0, and traits
            // are numbered from 1.
            Assert.Equal(("Blank One", "-1"), (entry.nftAttributes[0].Label, entry.nftAttributes[0].Key));
            Assert.Equal(("Placeholder collection", "0"), (entry.nftAttributes[1].Info, entry.nftAttributes[1].Key));
            // The trait percentage depends on the asset's total_supply; the next test sets that to
            // 0 and gets an empty Percentage.
            Assert.Equal(("Colour", "White", "25% have this trait.", "1"),
                (entry.nftAttributes[2].Label, entry.nftAttributes[2].Info, entry.nftAttributes[2].Percentage, entry.nftAttributes[2].Key));
            NoScriptErrors();
        }

        /// <summary>
        /// The first token of "blanks" has an empty TokenAddress, so address lookups for it must
        /// fall back to the collection address "0xC", while token 2 has its own "0xT".
        /// </summary>
        static MarketPlace Market() => new MarketPlace
        {
            MarketPlaceName = "OpenSea", ApiURL = "https://api.example/v1", ApiTestURL = "https://test.example/v1", ApiKey = "key",
            Collections = new List<Collection>
            {
                new Collection { CollectionName = "blanks", CollectionAddress = "0xC", AssetAddresses = new List<Address> { new Address { TokenID = "1", TokenAddress = "" }, new Address { TokenID = "2", TokenAddress = "0xT" } } },
                new Collection { CollectionName = "other", CollectionAddress = "0xO", AssetAddresses = new List<Address> { new Address { TokenID = "9", TokenAddress = "" } } },
            },
        };

        /// <summary>
        /// Path params mix two placeholders with the literal "x", and each name/value tuple becomes
        /// one query param, so each call chooses which query cases it exercises.
        /// </summary>
        static SupportedAPI Api(params (string name, string value)[] query) => new SupportedAPI
        {
            ApiPath = "/assets",
            PathParams = new List<PathParam> { new PathParam { Name = "contract", Value = "[CollectionAddress]" }, new PathParam { Name = "token", Value = "[TokenID]" }, new PathParam { Name = "fixed", Value = "x" } },
            QueryParams = query.Select(q => new QueryParam { Name = q.name, Value = q.value }).ToList(),
        };

        [Fact]
        public void Urls_join_the_api_the_path_params_found_and_the_query_params_given()
        {
            var parser = new MarketPlaceParser(Market());
            var path = new Dictionary<string, string> { ["[CollectionAddress]"] = "0xC", ["[TokenID]"] = "" };
            var query = new Dictionary<string, string> { ["[B]"] = "2" };

            // Traced: "[CollectionAddress]" becomes "0xC", "[TokenID]" maps to "" and is dropped,
            // "x" is kept, "c" has an empty value and is left out, and "[B]" becomes "2", giving
            // "/0xC/x/?a=1&b=2".
            Assert.Equal("https://api.example/v1/assets/0xC/x/?a=1&b=2", parser.BuildUrl(false, Api(("a", "1"), ("b", "[B]"), ("c", "")), null, path, query));
            // The test URL is used when the first argument is true, and with no query params the
            // path gets no trailing slash.
            Assert.Equal("https://test.example/v1/assets/0xC/x", parser.BuildUrl(true, Api(), null, path, query));
            // When every query param is empty, the trailing slash stays but no "?" is added.
            Assert.Equal("https://api.example/v1/assets/0xC/x/", parser.BuildUrl(false, Api(("c", ""), ("d", "")), null, path, query));
            // A placeholder missing from the query map keeps its param with an empty value.
            Assert.Equal("https://api.example/v1/assets/0xC/x/?e=", parser.BuildUrl(false, Api(("e", "[Unknown]")), null, path, query));
        }

        [Fact]
        public void Parameter_lists_come_from_the_collections_and_token_addresses_fall_back_to_the_collection()
        {
            var parser = new MarketPlaceParser(Market());
            Assert.Equal(new[] { "blanks", "other" }, parser.GetParamListValues("[CollectionName]"));
            Assert.Equal(new[] { "0xC", "0xO" }, parser.GetParamListValues("[CollectionAddress]"));
            // Both tokens' addresses resolve to collection addresses here, so "0xT" does not
            // appear in this list.
            Assert.Equal(new[] { "0xC", "0xO" }, parser.GetParamListValues("[TokenAddress]"));
            // A collection name, or a collection address as the third argument, limits token IDs
            // to that collection; with neither, IDs from all collections are joined in order.
            Assert.Equal(new[] { "1", "2" }, parser.GetParamListValues("[TokenID]", "blanks"));
            Assert.Equal(new[] { "9" }, parser.GetParamListValues("[TokenID]", "", "0xO"));
            Assert.Equal(new[] { "1", "2", "9" }, parser.GetParamListValues("[TokenID]"));
            Assert.Equal(new[] { "key" }, parser.GetParamListValues("[ApiKey]"));
            Assert.Empty(parser.GetParamListValues("[Nothing]"));
            Assert.Equal(("0xC", "0xT"), (parser.GetTokenAddress("blanks", "1"), parser.GetTokenAddress("blanks", "2")));
        }

        [Fact]
        public void Single_assets_a_missing_supply_other_markets_files_and_failed_requests()
        {
            ServeMedia();
            var parser = new OpenSeaParser(Market());
            var json = File.ReadAllText(Path.Combine(MediaFolder, "assets.json"));
            // Cuts out the first object of the first array, from its "{" up to the array's last
            // "]", so the parser receives a single asset instead of a list.
            var asset = json.Substring(json.IndexOf("{", json.IndexOf("[")), json.LastIndexOf("]") - json.IndexOf("{", json.IndexOf("[")));
            parser.JsonTextDownloaded(asset.Replace("\"total_supply\": 4", "\"total_supply\": 0"), "<Asset>", true);
            // A single asset carries no cursor, so the next-page value is empty.
            Assert.Equal("", parser.RequestCursorValueForNextNFTs());
            Assert.Equal("", parser.ParseMarketAssetDataIntoNftEntryData().nftEntries.Single().nftAttributes[2].Percentage);

            var mintable = new MintableParser(Market());
            // Mintable lists its assets under "assets", with each item's fields nested in
            // _source.data.
            mintable.JsonTextDownloaded("{\"assets\":[{\"_id\":\"m1\",\"_source\":{\"data\":{\"title\":\"Mint\",\"token_id\":\"7\"}}}]}", "<List>", true);
            Assert.Equal(("m1", "Mint"), (mintable.MarketAssets.Single()._id, mintable.MarketAssets[0]._source.data.title));
            Assert.True(mintable.DownloadSuccessful);
            var port = new NFTPortParser(Market());
            // Even an empty object in "<Asset>" mode produces one asset entry.
            port.JsonTextDownloaded("{}", "<Asset>", true);
            Assert.Single(port.MarketAssets);

            var owner = Owner();
            var cwd = Directory.GetCurrentDirectory();
            // The downloaded file is written relative to the working directory, so the test moves
            // to Root and restores the old directory in finally whatever happens.
            Directory.SetCurrentDirectory(Root);
            try
            {
                var toFile = new OpenSeaParser(Market());
                toFile.GetMarketPlaceJson(owner, "<List>", new List<HeaderRequest> { new HeaderRequest { Name = "X-API-KEY", Value = "key" } }, MediaUrl + "assets.json", true);
                Assert.True(Host.RunUntil(() => toFile.DownloadFinished, 10));
                // The file holds the served JSON unchanged, and parsing still works from it.
                Assert.Equal(json, File.ReadAllText(toFile.JsonFilePathName + "Downloaded.json"));
                Assert.Equal("1", toFile.ParseMarketAssetDataIntoNftEntryData().nftEntries.Single().TokenID);
            }
            finally { Directory.SetCurrentDirectory(cwd); }

            var failing = new OpenSeaParser(Market());
            failing.GetMarketPlaceJson(owner, "<List>", new List<HeaderRequest>(), MediaUrl + "missing.json", false);
            Assert.True(Host.RunUntil(() => failing.DownloadFinished, 10));
            // A missing file reports a protocol error and leaves MarketAssets null instead of an
            // empty list.
            Assert.Contains("ProtocolError", failing.DownloadFailedMsg);
            Assert.Null(failing.MarketAssets);
        }

        /// <summary>Runs frames while the game's async code, which polls in real time, finishes.</summary>
        static T Await<T>(Task<T> task)
        {
            // Host.Frame advances the game while Sleep lets real time pass, because the awaited
            // code polls in real time; the loop gives up after 10 seconds.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!task.IsCompleted && clock.Elapsed.TotalSeconds < 10)
            {
                Host.Frame();
                System.Threading.Thread.Sleep(5);
            }
            // Asserting first means a stuck task fails with this message instead of blocking on
            // task.Result.
            Assert.True(task.IsCompleted, "the task did not complete within 10 s");
            return task.Result;
        }

        [Fact]
        public void Remote_json_and_textures_arrive_or_give_null_and_async_operations_can_be_awaited()
        {
            ServeMedia();
            Owner();
            var headers = new List<NFTStreaming.KeyValuePair> { new NFTStreaming.KeyValuePair { Key = "X-API-KEY", Value = "key" } };
            Assert.Contains("Blank One", Await(MultiThreadGetRemote.GetRemoteJsonString(MediaUrl + "assets.json", headers)));
            // A missing URL yields null instead of throwing.
            Assert.Null(Await(MultiThreadGetRemote.GetRemoteJsonString(MediaUrl + "missing.json")));
            Assert.Equal(8, Await(MultiThreadGetRemote.GetRemoteTexture(MediaUrl + "art.png")).width);
            // A GIF URL yields null instead of a texture.
            Assert.Null(Await(MultiThreadGetRemote.GetRemoteTexture(MediaUrl + "anim.gif")));

            var operation = UnityEngine.Networking.UnityWebRequest.Get(MediaUrl + "art.png").SendWebRequest();
            // Awaiting the request operation inside a local async function checks that it can be
            // awaited and that it is done once the await resumes.
            async Task<bool> Wait() { await operation; return operation.isDone; }
            Assert.True(Await(Wait()));
        }

        [Fact]
        public void The_webp_players_put_the_animation_frames_on_their_material()
        {
            ServeMedia();
            WebPImporterCoroutinePlayer importer = null;
            WebPCoroutinePlayer player = null, missing = null;
            Load(() =>
            {
                // This player points at a file the server lacks, to check that no renderer is
                // created for it.
                missing = Scenes.Add<MeshRenderer>("Missing").With<WebPCoroutinePlayer>();
                missing.URL = MediaUrl + "missing.webp";
                importer = Scenes.Add<MeshRenderer>("Importer").With<WebPImporterCoroutinePlayer>();
                importer.URL = MediaUrl + "anim.webp";
                player = Scenes.Add<MeshRenderer>("Player").With<WebPCoroutinePlayer>();
                player.URL = MediaUrl + "anim.webp";
            });
            var seen = new HashSet<Texture>();
            // HashSet.Add returns false for a texture already seen, so the condition passes only
            // on the frame a third distinct mainTexture value is recorded, which proves the
            // importer keeps swapping frames.
            Assert.True(Host.RunUntil(() => seen.Add(importer.GetComponent<MeshRenderer>().material.mainTexture) && seen.Count == 3, 5));
            Host.Run(30f);
            Assert.True(player.wepPRenderer.IsPlaying);
            // The served animation has two frames, and after 30 seconds it is still playing.
            Assert.Equal(2, player.wepPRenderer.totalFrame);
            Assert.NotNull(player.GetComponent<MeshRenderer>().material.mainTexture);
            Assert.Null(missing.wepPRenderer);
            NoScriptErrors();
        }
    }
}
