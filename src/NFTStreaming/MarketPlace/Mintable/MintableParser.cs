/*
 * Turns the JSON text that the base parser passes after a request into a list of Mintable assets.
 * The base response handler calls JsonTextDownloaded once per finished request, passing the body
 * text and the response format given when the request was queued.
 */
using System;
using UnityEngine;

namespace NFTStreaming.MarketPlace.Mintable
{
    [Serializable]
    public class MintableParser : MarketPlaceParser
    {
        //Download 
        public System.Collections.Generic.List<Mintable> MarketAssets;

        public MintableParser(MarketPlace marketPlace) : base(marketPlace)
        {
        }

        public override void JsonTextDownloaded(string jsonText, string responseFormat, bool successful)
        {
            // On failure the text is empty, MarketAssets keeps whatever it held before, and only
            // the flag below changes.
            if (successful)
            {
                //Convert to specific market place format
                if (responseFormat == "<List>")
                {
                    var Mintable = JsonUtility.FromJson<MintableList>(jsonText);
                    MarketAssets = Mintable.assets;
                }
                else
                {
                    MarketAssets = new System.Collections.Generic.List<Mintable>();
                    var MintableAsset = JsonUtility.FromJson<Mintable>(jsonText);
                    MarketAssets.Add(MintableAsset);
                }
            }

            Debug.Log("Converted Json Text to Market Assets, for a response format of: " + responseFormat);
            DownloadSuccessful = successful;
        }
    }
}
