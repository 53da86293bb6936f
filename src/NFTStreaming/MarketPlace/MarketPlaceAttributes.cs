/*
 * Defines serializable data shapes for marketplace configuration that Unity stores in a
 * ScriptableObject asset. MarketPlaceAddresses holds a list of MarketPlace entries. Each entry
 * carries API base and test URLs, a key, the supported API endpoints with their path, query and
 * header name-value pairs, and collections whose assets are each identified by a token ID and a
 * token address.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using static System.Collections.Specialized.BitVector32;

namespace NFTStreaming.MarketPlace
{


    [System.Serializable]
    public class Address
    {
        public string TokenID;
        public string TokenAddress;
    }

    [System.Serializable]
    public class HeaderRequest
    {
        public string Name;
        public string Value;
    }

    [System.Serializable]
    public class QueryParam
    {
        public string Name;
        public string Value;
    }
    [System.Serializable]
    public class PathParam
    {
        public string Name;
        public string Value;
    }

    [System.Serializable]
    public class SupportedAPI
    {
        public string Name;
        public string ResponseFormat;
        public string ApiPath;
        public string DocUrl;
        public List<PathParam> PathParams;
        public List<QueryParam> QueryParams;
        public List<HeaderRequest> RequestHeaders;
    }

    [System.Serializable]
    public class Collection
    {
        public string CollectionName;
        public string Owner;
        public string CollectionURL;
        public string CollectionAddress;
        public List<Address> AssetAddresses;//The possible chain is Polygon or Etherium
    }

    [System.Serializable]
    public class MarketPlace 
    {
        public string MarketPlaceName;
        public string LogoURL;
        public string ApiURL;
        public string ApiTestURL;
        public string ApiKey;
        public List<SupportedAPI> SupportedAPI_s;
        public List<Collection> Collections;
    }

    [Serializable]
    [CreateAssetMenu(fileName = "MarketPlaceAddressesData", menuName = "ScriptableObjects/MarketPlaceAddresses", order = 1)]
    public class MarketPlaceAddresses : ScriptableObject
    {
        public List<MarketPlace> MarketPlaces;

        /// <summary>
        /// Unity does not serialize static fields, so this is not stored in the asset; it only
        /// holds a project-relative path to the data file.
        /// </summary>
        public static string MarketPlaceAddressesPathFileName = "Assets/NFTStreaming/DataMarketPlaceParsers/MarketPlaceAddressesData.asset";
    }

}
