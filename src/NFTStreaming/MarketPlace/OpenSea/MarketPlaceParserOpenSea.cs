/*
 * Reads OpenSea responses into assets and converts them into NFT entries, alongside the field
 * classes for the response. After the base handler finishes a request, JsonTextDownloaded parses
 * the text as either a list wrapper or one asset. From a list it keeps the next value as the
 * paging cursor that RequestCursorValueForNextNFTs returns. ParseMarketAssetDataIntoNftEntryData
 * then walks MarketAssets, so it must run only after a successful download has filled them. Each
 * entry gets fixed frame values, links and names from the asset, and an attribute array of title,
 * description and one slot per trait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NFTStreaming.MarketPlace.OpenSea
{
    #region OpenSea MarketPlace Classes

    /// <summary>
    /// Shape of a list response; next carries the value used to request the following page.
    /// </summary>
    [Serializable]
    public class OpenSeaList : Market
    {
        //Total List
        public string next;
        /// <summary>
        /// Filled from the "assets" key; becomes MarketAssets when the format is "&lt;List&gt;".
        /// </summary>
        public List<OpenSea> assets;
    }

    [Serializable]
    public class Asset
    {
        public object decimals;
        public string token_id;
    }

    public class Traits
    {
        public List<Trait> traits;
    }

    [Serializable]
    public class Creator
    {
        public object user;
        public string profile_img_url;
        public string address;
        public string config;
    }

    [Serializable]
    public class DisplayData
    {
        public string card_display_style;
    }

    [Serializable]
    public class FromAccount
    {
        public User user;
        public string profile_img_url;
        public string address;
        public string config;
    }

    [Serializable]
    public class LastSale
    {
        public Asset asset;
        public object asset_bundle;
        public string event_type;
        public DateTime event_timestamp;
        public object auction_type;
        public string total_price;
        public PaymentToken payment_token;
        public Transaction transaction;
        public DateTime created_date;
        public string quantity;
    }

    [Serializable]
    public class Owner
    {
        public object user;
        public string profile_img_url;
        public string address;
        public string config;
    }

    [Serializable]
    public class ToAccount
    {
        public object user;
        public string profile_img_url;
        public string address;
        public string config;
    }

    [Serializable]
    public class TopOwnership
    {
        public Owner owner;
        public string quantity;
    }

    [Serializable]
    public class Trait
    {
        public string trait_type;
        public string value;
        public object display_type;
        public object max_value;
        /// <summary>
        /// Number of items sharing this trait; the entry parser divides it by the collection's
        /// total supply.
        /// </summary>
        public int trait_count;
        public object order;
    }

    [Serializable]
    public class Transaction
    {
        public string block_hash;
        public string block_number;
        public FromAccount from_account;
        public int id;
        public DateTime timestamp;
        public ToAccount to_account;
        public string transaction_hash;
        public string transaction_index;
    }

    /// <summary>
    /// Only username is read; other keys under user are dropped on parsing.
    /// </summary>
    [Serializable]
    public class User
    {
        public string username;
    }

    #endregion

    #region OpenSea MarketPlace Parser

    /// <summary>
    /// State shared between calls is MarketAssets and the private cursor. Both are replaced only on
    /// successful downloads and read later by the entry parser and the cursor request.
    /// </summary>
    [Serializable]
    public class OpenSeaParser : MarketPlaceParser
    {
        //Download 
        public List<OpenSea> MarketAssets { get; set; }

        //Json Cursor string 
        private string collectionCursor = "";

        //Constructor
        public OpenSeaParser(MarketPlace marketPlace) : base(marketPlace)
        {
            // Names the JSON key used for the paging cursor; the base class leaves it empty.
            CursorNextJsonName = "cursor";
        }

        public override void JsonTextDownloaded(string jsonText, string responseFormat, bool successful)
        {
            // On failure both MarketAssets and the cursor keep their previous values.
            if (successful)
            {
                //Convert to specific market place format
                if (responseFormat == "<List>")
                {
                    var openSeaAssets = JsonUtility.FromJson<OpenSeaList>(jsonText);
                    MarketAssets = openSeaAssets.assets;
                    // Kept for RequestCursorValueForNextNFTs, which callers use to ask for the
                    // following page.
                    collectionCursor = openSeaAssets.next;
                }
                else
                {
                    MarketAssets = new List<OpenSea>();
                    var openSeaAsset = JsonUtility.FromJson<OpenSea>(jsonText);
                    MarketAssets.Add(openSeaAsset);
                    // A single asset has no following page, so any earlier cursor is cleared.
                    collectionCursor = "";
                }
            }

            Debug.Log("Converted Json Text to Market Assets, for a response format of: " + responseFormat);
            DownloadSuccessful = successful;
        }

        /// <summary>
        /// Returns the cursor from the last successful list response, or an empty string after a
        /// single-asset response or before any response.
        /// </summary>
        public override string RequestCursorValueForNextNFTs()
        {
            return collectionCursor;
        }

        #region Parsers

        //PARSER, Market Assets => NftEntries
        public override NFTEntries ParseMarketAssetDataIntoNftEntryData()
        {
            // One entry per asset, in the same order; the array length is the entry count logged
            // at the end.
            NFTEntries entryData = new NFTEntries
            {
                nftEntries = new NFTEntry[this.MarketAssets.Count]
            };

            // Attribute layout per entry: index 0 is the title with key "-1", index 1 is the
            // description with key "0", and trait t sits at index t + 2 with key t + 1. With three
            // traits the array has five slots keyed "-1", "0", "1", "2", "3". The title falls back
            // to the token id when name is empty. The description falls back to the contract
            // description when the asset's own is empty. The collection link is built from the
            // slug.
            for (int i = 0; i < this.MarketAssets.Count; i++)
            {
                //Nft Entry Data (in XR Applications, these are the data files that are downloaded with assets to control behavior.
                NFTEntry entry = new NFTEntry()
                {
                    //frame id, app entry value; 
                    frameID = "ALL",
                    //frame location, app entry value
                    frameLocation = "ALL",
                    //NA for market places
                    frameFormat = "Square",
                    //source media urlImage
                    urlImage = MarketAssets[i].image_url,
                    //animation url
                    urlAnimation = MarketAssets[i].animation_url,
                    //urlPage = Open Sea url
                    urlPage = MarketAssets[i].permalink,
                    //Collection Url, not used yet, but could be helpful to use in applications
                    urlCollection = "https://opensea.io/collection/" + MarketAssets[i].collection.slug,
                    //collection Name, helpful to have
                    CollectionName = MarketAssets[i].collection.slug,
                    //token id
                    TokenID = MarketAssets[i].token_id,
                    //author, from contract name
                    Author = MarketAssets[i].asset_contract.name,
                    //attributes = (name ... (description ... traits 
                    nftAttributes = new KeyAttributePair[2 + this.MarketAssets[i].traits.Count]
                };

                //entry.nftAttributes 0 = name and token id
                entry.nftAttributes[0] = new KeyAttributePair()
                {
                    //MarketAsset: NAME + ID 
                    //token is name "#" id => don't display id in that situtation
                    Label = this.MarketAssets[i].name != string.Empty
                        ? this.MarketAssets[i].name
                        : this.MarketAssets[i].token_id,
                    //Token Name
                    Info = "",
                    //Percentage
                    Percentage = "",
                    //Key (key = -1 => Title)
                    Key = "-1"
                };

                //entry.nftAttributes 1 = description
                entry.nftAttributes[1] = new KeyAttributePair()
                {
                    //OpenSea CONTRACT: DESCRIPTION
                    Label = "Description",
                    //Token Name
                    Info = this.MarketAssets[i].description != string.Empty
                        ? this.MarketAssets[i].description
                        : this.MarketAssets[i].asset_contract.description,
                    //Percentage
                    Percentage = "",
                    //Key (key = 0 => Description)
                    Key = "0"
                };

                //rest of entry nftAttributes from traits
                for (int t = 0; t < MarketAssets[i].traits.Count; t++)
                {
                    // Stays empty when either count is missing or zero, so the attribute shows no
                    // percentage.
                    string traitPercentage = string.Empty;
                    // A null trait counts as zero.
                    int traitCount = this.MarketAssets[i].traits[t]?.trait_count ?? 0;
                    if (traitCount > 0)
                    {
                        // Checking for zero supply here keeps the division below from dividing by
                        // zero.
                        int totalSuppy = this.MarketAssets[i]?.collection.stats.total_supply ?? 0;
                        if (totalSuppy > 0)
                        {
                            // Integer division truncates: 7 items out of 300 gives 700 / 300 = 2,
                            // shown as "2% have this trait."
                            int percentage = (traitCount * 100 / totalSuppy);
                            traitPercentage = $"{percentage}% have this trait.";
                        }
                    }


                    // A null trait yields empty label and info instead of throwing.
                    entry.nftAttributes[t + 2] = new KeyAttributePair()
                    {
                        //OpenSea Contract: Traits (trait type)
                        Label = this.MarketAssets[i].traits[t]?.trait_type ?? string.Empty,
                        //OpenSea Contract: Traits (value)
                        Info = this.MarketAssets[i].traits[t]?.value ?? string.Empty,
                        //OpenSea Contract: Traits (trait count / collection total supply) * 100
                        Percentage = traitPercentage,
                        //Key (index)
                        Key = (t + 1).ToString()
                    };
                }

                entryData.nftEntries[i] = entry;
            }


            Debug.Log($"Converted Market Assets to NFT Entries, {entryData.nftEntries.Length} entries added. ");
            return entryData;
        }

        #endregion
    }

    #endregion
}
