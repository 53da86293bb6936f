/*
 * Fills a list of NFTPort assets from the JSON text that the base response handler passes once a
 * queued request ends. The "<List>" format reads the assets array of a list wrapper; any other
 * format reads one asset and wraps it in a new list.
 */
using System;
using UnityEngine;

namespace NFTStreaming.MarketPlace.NFTPort
{
    [Serializable]
    public class NFTPortParser : MarketPlaceParser
    {
        //Download 
        public System.Collections.Generic.List<NFTPort> MarketAssets { get; set; }

        public NFTPortParser(MarketPlace marketPlace) : base(marketPlace)
        {
        }

        public override void JsonTextDownloaded(string jsonText, string responseFormat, bool successful)
        {
            // On failure MarketAssets keeps its previous contents and only the flag below changes,
            // to false.
            if (successful)
            {
                //Convert to specific market place format
                if (responseFormat == "<List>")
                {
                    var NFTPort = JsonUtility.FromJson<NFTPortList>(jsonText);
                    MarketAssets = NFTPort.assets;
                }
                else
                {
                    MarketAssets = new System.Collections.Generic.List<NFTPort>();
                    var NFTPortAsset = JsonUtility.FromJson<NFTPort>(jsonText);
                    MarketAssets.Add(NFTPortAsset);
                }
            }

            Debug.Log("Converted Json Text to Market Assets, for a response format of: " + responseFormat);
            DownloadSuccessful = successful;
        }
    }
}
