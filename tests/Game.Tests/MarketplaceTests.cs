using System.Collections.Generic;
using System.Linq;
using Museum;
using NFTStreaming;
using NFTStreaming.MarketPlace;
using NFTStreaming.MarketPlace.OpenSea;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MarketplaceTests : GameTest
    {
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

            parser.GetMarketPlaceJson(Owner(), "<List>", new List<HeaderRequest>(), MediaUrl + "assets.json", false);
            Assert.True(Host.RunUntil(() => parser.DownloadFinished, 10));
            var entry = parser.ParseMarketAssetDataIntoNftEntryData().nftEntries.Single();

            Assert.Equal("page2", parser.RequestCursorValueForNextNFTs());
            Assert.Equal("1", entry.TokenID);
            Assert.Equal("https://opensea.io/collection/blanks", entry.urlCollection);
            Assert.Equal(("Blank One", "-1"), (entry.nftAttributes[0].Label, entry.nftAttributes[0].Key));
            Assert.Equal(("Placeholder collection", "0"), (entry.nftAttributes[1].Info, entry.nftAttributes[1].Key));
            Assert.Equal(("Colour", "White", "25% have this trait.", "1"),
                (entry.nftAttributes[2].Label, entry.nftAttributes[2].Info, entry.nftAttributes[2].Percentage, entry.nftAttributes[2].Key));
            NoScriptErrors();
        }
    }
}
