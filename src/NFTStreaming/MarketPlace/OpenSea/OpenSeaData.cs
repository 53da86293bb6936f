using System;
using System.Collections.Generic;

namespace NFTStreaming.MarketPlace.OpenSea
{
    /// <summary>
    /// One asset of the marketplace API; field names mirror the JSON keys.
    /// </summary>
    [Serializable]
    public class OpenSea : Market
    {
        public string name;
        public string description;
        public string token_id;
        public string image_url;
        public string animation_url;
        public string permalink;
        public OpenSeaCollection collection;
        public AssetContract asset_contract;
        public List<Trait> traits;
    }

    [Serializable]
    public class OpenSeaCollection
    {
        public string slug;
        public CollectionStats stats;
    }

    [Serializable]
    public class CollectionStats
    {
        public int total_supply;
    }

    [Serializable]
    public class AssetContract
    {
        public string name;
        public string description;
    }

    [Serializable]
    public class PaymentToken
    {
    }
}
