using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NFTStreaming.MarketPlace
{
    /// <summary>
    /// Base parser shared by every marketplace. Subclasses override JsonTextDownloaded to turn the
    /// text into their own asset types, and ParseMarketAssetDataIntoNftEntryData to build entries
    /// from them.
    /// </summary>
    [Serializable]
    public class MarketPlaceParser
    {
        //NFT JsonData 
        public string CursorNextJsonName = "";
        public string DownloadFailedMsg = String.Empty;

        #region Serialized Fields

        public MarketPlace MarketPlace;

        public NFTStreamLoadBalancer<string> jsonLoader;

        //Request status
        public bool DownloadFinished;
        public bool DownloadSuccessful;

        #endregion

        public MarketPlaceParser(MarketPlace marketPlace)
        {
            MarketPlace = marketPlace;
        }

        //Json src files location in project
        public string ParserName
        {
            get { return MarketPlace.MarketPlaceName; }
        }

        public string JsonFilePathName
        {
            // With ParserName "OpenSea" this gives ".../OpenSea/Files/OpenSea".
            // LoadJsonViaBalancer appends "Downloaded.json" to it.
            get { return $"Assets/NFTStreaming/DataMarketPlaceParsers/{ParserName}/Files/{ParserName}"; }
        }

        //Authentication
        public string ApiKey
        {
            get { return MarketPlace.ApiKey; }
        }

        //PARSERS, Market Assets => NftEntries
        public virtual NFTEntries ParseMarketAssetDataIntoNftEntryData()
        {
            return null;
        }

        //GET JSON VIA NFT STREAM LOAD BALANCER
        public virtual void GetMarketPlaceJson(NFTStreamManager nftStreamManager, string responseFormat,
            List<HeaderRequest> headerRequests, string url, bool writeJsonToFile)
        {
            // queue-up json requests to avoid spamming API service
            jsonLoader =
                new NFTStreamLoadBalancer<string>(nftStreamManager, 3, HandleJsonResponseFromLoadBalancer);

            // A new balancer is created on every call, so jsonLoader always refers to the balancer
            // of the most recent request.
            jsonLoader.AddTask(LoadJsonViaBalancer(url, headerRequests, writeJsonToFile), responseFormat,
                HandleJsonResponseFromLoadBalancer);
        }

        // Prepare Unity Webrequest to fetch Json file
        //  Separate method allows us to override for individual marketplace, if needed.
        public virtual UnityWebRequest LoadJsonViaBalancer(string aURL, List<HeaderRequest> HeaderRequests,
            bool writeJsonToFile)
        {
            var www = UnityWebRequest.Get(aURL);

            foreach (var Header in HeaderRequests)
            {
                www.SetRequestHeader(Header.Name, Header.Value);
            }

            if (writeJsonToFile)
            {
                // The response body goes straight to the file at JsonFilePathName +
                // "Downloaded.json", not to a memory buffer.
                www.downloadHandler = new DownloadHandlerFile(this.JsonFilePathName + "Downloaded.json");
            }
            else
            {
                www.downloadHandler = new DownloadHandlerBuffer();
            }

            return www;
        }

        //PROCESS/CONVERT RESPONSE CONTENTS JSON TO UNITY-READABLE Market Plugins
        public virtual void HandleJsonResponseFromLoadBalancer(UnityWebRequestAsyncOperation aResponse,
            string responseFormat)
        {
            bool successful = aResponse.webRequest.result == UnityWebRequest.Result.Success;

            // The method does not return on failure. Logging continues and JsonTextDownloaded is
            // still called, so subclasses are reached in every case.
            if (aResponse.webRequest.result != UnityWebRequest.Result.Success)
            {
                DownloadFailedMsg = string.Format("Failed getting Market Place json: [{0}, {1}],\n" + "URL: {2}, \n" +
                                                  "DATA: {3} bytes",
                    aResponse.webRequest.result, aResponse.webRequest.error, aResponse.webRequest.url,
                    aResponse.webRequest.downloadedBytes);
                Debug.LogWarning(DownloadFailedMsg);
            }

            Debug.Log(string.Format("Market Place json download Completed:  URL: {0},  DATA: {1} bytes",
                aResponse.webRequest.url, aResponse.webRequest.downloadedBytes));

            if (aResponse.webRequest.downloadHandler.GetType() == typeof(DownloadHandlerFile))
            {
                Debug.Log("Market Place json successfully write file to disk");
            }

            //Message to trigger conversion of Json to "MarketAssets" for ToNftEntry Parsing
            //return labels and links to images for Carousel to display and respond appropriately.
            DownloadFinished = true;
            // Text is read only when successful is true, from the written file when the body went
            // to one. Otherwise an empty string goes to JsonTextDownloaded.
            string jsonRetrieved = string.Empty;
            if (successful)
            {
                jsonRetrieved = aResponse.webRequest.downloadHandler is DownloadHandlerFile
                    ? System.IO.File.ReadAllText(JsonFilePathName + "Downloaded.json")
                    : aResponse.webRequest.downloadHandler.text;
            }

            JsonTextDownloaded(jsonRetrieved, responseFormat, successful);
        }

        public virtual void JsonTextDownloaded(string jsonText, string responseFormat, bool successful)
        {
        }
        
        public virtual string RequestCursorValueForNextNFTs()
        {
            return null;
        }
        

        //builds http string. Can be overriden if needed
        public virtual string BuildUrl(bool test, SupportedAPI apiRequest,
            Dictionary<string, string> apiParamsInput, Dictionary<string, string> pathParamsInput,
            Dictionary<string, string> queryParamsInput)
        {
            //ApiHttp + ApiName + Path Params + Query Params
            var apiHttp = BuildApiHttp(test, apiRequest, apiParamsInput, pathParamsInput, queryParamsInput);
            // Order matters because the parts are joined with no separators. Path params add their
            // own leading "/" and query params start with "/?".
            var apiName = BuildApiNamePath(apiRequest, apiParamsInput);
            var pathParams = BuildUrlPathParams(apiRequest, pathParamsInput);
            var queryParams = BuildUrlQueryParams(apiRequest, queryParamsInput);
            var url = apiHttp + apiName + pathParams + queryParams;
            return url;
        }

        //default test: main http, override if there's a special test api. 
        public virtual string BuildApiHttp(bool test, SupportedAPI apiRequest,
            Dictionary<string, string> apiParamsInput, Dictionary<string, string> pathParamsInput,
            Dictionary<string, string> queryParamsInput)
        {
            // The test URL replaces the main one only when test is set and ApiTestURL is
            // non-empty.
            var apiHttp = MarketPlace.ApiURL;
            
            //if test, overwrite main path with test path, if it exists
            if (test && MarketPlace.ApiTestURL != "")
            {
                //api request is for main api still unless they switch to test marketplace profile.
                apiHttp = MarketPlace.ApiTestURL;
            }

            return apiHttp;
        }

        public virtual string BuildApiNamePath(SupportedAPI apiRequest,
            Dictionary<string, string> apiParamsInput)
        {
            var apiName = apiRequest.ApiPath;

            return apiName;
        }

        //builds url paths for api request"
        public virtual string BuildUrlPathParams(SupportedAPI apiRequest, Dictionary<string, string> pathParamsInput)
        {
            string url = "";

            //There are no Path Params for this API
            if (apiRequest.PathParams.Count == 0)
                return url;

            //Build Path with Entry Values, using Entry's Parameters for Request as a reference
            foreach (var path in apiRequest.PathParams)
            {
                // Values containing "[" are placeholders to look up in pathParamsInput. Any other
                // value is used literally.
                string pathFieldId = path.Value;
                if (path.Value.Contains("[") && !pathParamsInput.TryGetValue(path.Value, out pathFieldId))
                {
                    Debug.LogError("Path Param:'" + path.Name +
                                   "' has unrecognized field identifier: '" + path.Value + "'");
                }

                // Empty or missing values are skipped so the URL gets no "//" segment.
                if (string.IsNullOrEmpty(pathFieldId))
                {
                    Debug.LogWarning("Path Param:'" + path.Name +
                                     "' has an empty field value, ignoring this path param entry");
                    continue;
                }

                url += "/" + pathFieldId;
            }

            return url;
        }

        //builds query params for api request"
        public virtual string BuildUrlQueryParams(SupportedAPI apiRequest,
            Dictionary<string, string> queryParamsInput)
        {
            string url = "";

            //There are no Query Params for this API
            if (apiRequest.QueryParams.Count == 0)
                return url;

            // Example: params a=1 and b=2 give "/?a=1&b=2" once the trailing "&" is removed. If
            // every value is empty, the removal drops the "?" and leaves "/".
            url += "/?";

            //Build Query Param Entries
            foreach (var query in apiRequest.QueryParams)
            {
                string queryFieldId = query.Value;
                // Same rule as for path params: a value with "[" is looked up in queryParamsInput,
                // and anything else is sent as written.
                if (query.Value.Contains("[") && !queryParamsInput.TryGetValue(query.Value, out queryFieldId))
                {
                    Debug.LogError("Path Param:'" + query.Name +
                                   "' has unrecognized field identify: '" + query.Value + "'");
                }

                if (queryFieldId == string.Empty)
                {
                    continue;
                }

                url += query.Name + "=" + queryFieldId + "&";
            }

            //remove last & mark
            url = url.Remove(url.Length - 1);

            return url;
        }

        #region PARAMETER UTILS

        // Get List Values

        public List<string> GetCollectionNames()
        {
            return MarketPlace.Collections.Select(col => col.CollectionName).ToList();
        }

        public List<string> GetCollectionAddresses()
        {
            return MarketPlace.Collections.Select(col => col.CollectionAddress).ToList();
        }

        //Get Token IDs: Collections must match selection
        public List<string> GetAllTokenIDs()
        {
            List<string> ids = new List<string>();
            foreach (var marketPlaceCollection in MarketPlace.Collections)
            {
                //the token ids
                ids.AddRange(marketPlaceCollection.AssetAddresses
                    .Select(addr => addr.TokenID)
                    .ToList());
            }

            return ids;
        }

        public List<string> GetTokenIDs(string CollectionName)
        {
            // CollectionName must exist in MarketPlace.Collections. FirstOrDefault returns null
            // otherwise, and reading AssetAddresses then throws.
            return MarketPlace.Collections
                .FirstOrDefault(col => col.CollectionName == CollectionName)
                .AssetAddresses.Select(addr => addr.TokenID)
                .ToList();
        }

        public List<string> GetTokenIDsCollectionAddress(string CollectionAddress)
        {
            // CollectionAddress must match a configured collection, for the same reason as above.
            return MarketPlace.Collections
                .FirstOrDefault(col => col.CollectionAddress == CollectionAddress)
                .AssetAddresses.Select(addr => addr.TokenID)
                .ToList();
        }

        //Get Token Address
        public string GetTokenAddress(string CollectionName, string tokenID)
        {
            var collection = MarketPlace.Collections
                .FirstOrDefault(col => col.CollectionName == CollectionName);

            // tokenID must exist in the collection, because address is dereferenced without a
            // check.
            var address = collection.AssetAddresses.FirstOrDefault(addr => addr.TokenID == tokenID);
            // An empty TokenAddress falls back to the collection address.
            if (address.TokenAddress != "")
                return address.TokenAddress;

            //if token address is empty, it's most likely erc1155, collection address is used
            //or collection address is what it is for erc721
            return collection.CollectionAddress;
        }

        //Get a list of parameter values
        public List<string> GetParamListValues(string paramValue, string CollectionName = "", string CollectionAddress = "")
        {
            //get the collection names in the market place
            if (paramValue.Contains("CollectionName"))
            {
                // Matching uses Contains, and the first match in this order wins.
                return GetCollectionNames();
            }

            if (paramValue.Contains("CollectionAddress"))
            {
                return GetCollectionAddresses();
            }

            if (paramValue.Contains("TokenAddress"))
            {
                // TokenAddress returns the collection addresses, the same list as
                // CollectionAddress.
                return GetCollectionAddresses();
            }

            //get the token ids in the market place. 
            //If no select collection is provided, get token ids in all collections
            if (paramValue.Contains("TokenID"))
            {
                // A collection name takes priority over a collection address. With neither given,
                // ids from all collections are returned.
                if (CollectionName != null && CollectionName != String.Empty)
                {
                    return GetTokenIDs(CollectionName);
                }

                if (CollectionAddress != null && CollectionAddress != String.Empty)
                {
                    return GetTokenIDsCollectionAddress(CollectionAddress);
                }

                return GetAllTokenIDs();
            }

            if (paramValue.Contains("ApiKey"))
            {
                var apiKeys = new List<string>();
                apiKeys.Add(MarketPlace.ApiKey);
                return apiKeys;
            }

            // An unknown parameter returns an empty list rather than null.
            Debug.LogWarning("'GetParamListValues' couldn't find parameter: " + paramValue + " in MarketPlace: " +
                             MarketPlace.MarketPlaceName + ".");

            return new List<string>();
        }

        #endregion
    }
}
