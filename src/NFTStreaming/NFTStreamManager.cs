/*
 * Fills the scene's NFT frame components from a per-level JSON file in streaming assets, then
 * downloads their media and puts the results onto sprites, UI images, mesh materials or streamer
 * components. Loading runs from Start, or from the WebGL coroutine when the file sits behind a
 * URL. It first clones grouped frames into child objects inserted into NFTDataList, then applies
 * collection entries to frames, either by explicit token or by picking an unused token of the
 * right format. DownloadNFTsViaLoadBalancer then queues requests on the shared loader, and
 * HandleResponseFromLoadBalancer handles each finished request, falling back to GIF or WebP byte
 * parsing when a texture request fails. When the loader reports no active requests,
 * NFTsFinishedDownloading fires and frames with no image URL get placeholder textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NFTStreaming
{
    #region NFT Stream Manager

    /// <summary>
    /// Scene component that owns the frame list, the frame groups, the URL whitelist and the
    /// current load balancer. The JSON steps must run before the download step, because downloads
    /// read the URLs the JSON steps write onto each frame.
    /// </summary>
    public class NFTStreamManager : MonoBehaviour
    {
        #region Members
        /// Settings
        [Header("Settings")]
        public int MaxNumOfNftDownloadAtOnce = 3;

        //Editor
        public float PixelPerUnit = 100.0f;

        [Header("DefaultContent")]
        public Texture2D nftImageComingSoonSquare;
        public Texture2D nftImageComingSoonCard;
        public Texture2D nftImageComingSoonWide;

        /// <summary>
        /// Reports false until the first DownloadNFTsViaLoadBalancer call creates a loader; after
        /// that it reflects the current loader only.
        /// </summary>
        public bool LoadingInProgress
        {
            get
            {
                if (loader == null) return false;
                return loader.IsActiveRequestsOrQueued;
            }
        }

        /// <summary>
        /// NFTsFinishedDownloading is raised once per WaitForImagesToDownload run, before
        /// placeholders are applied. NFTDownloaded is raised per applied image texture, and per
        /// failed texture request that was recovered as a non-empty GIF or WebP array.
        /// </summary>
        public event Action NFTsFinishedDownloading;
        public event Action NFTDownloaded;

        /// <summary>
        /// OverrideEditorNFTDataUrl lets JSON replace URLs that are already set on a frame.
        /// OverrideEditorNFTDataAttributes lets JSON replace attributes whose key already exists.
        /// Both are read in ApplyJsonEntryToNFTData.
        /// </summary>
        [Header("Editor Overrides")]
        public bool OverrideEditorNFTDataAttributes = false;
        public bool OverrideEditorNFTDataImages = false;
        public bool OverrideEditorNFTDataUrl = false;

        // Data
        [Header("Data")]
        private const string jsonNFTDataEntriesFileName = "NFTEntriesFile";
        /// <summary>
        /// Order matters here. The first frame's FrameData.Level selects the JSON file, grouped
        /// children are inserted directly after their root, and the editor copy in
        /// ApplyJsonEntriesWithFloorLayoutToNFTData pairs frames with floor entries by position.
        /// </summary>
        public List<NFTData> NFTDataList;
        /// <summary>
        /// Holds one FrameGroup per root frame ID. A group that already exists is reused rather
        /// than added again.
        /// </summary>
        [Header("Grouped Data")] public List<FrameGroup> NFTFrameGroups = new List<FrameGroup>();

        // Security
        [Header("Security")]
        public List<string> UrlWhiteList;

        /// <summary>
        /// Replaced by a fresh loader on each DownloadNFTsViaLoadBalancer call unless addToLoad is
        /// true.
        /// </summary>
        public NFTStreamLoadBalancer<NFTData> loader;

        #endregion

        #region NFTStreamManager LifeCycle

        /// <summary>
        /// Uses the synchronous disk path. When the JSON file is not on disk, loading returns early
        /// with a warning, and downloads still run with whatever URLs the frames already hold.
        /// </summary>
        private void Start()
        {
            // Load Json Data and apply first set
            LoadDataFromJsonEntriesToNFTData(NFTDataList, NFTFrameGroups);

            // Download NFT IMAGES via load balancer
            DownloadNFTsViaLoadBalancer(NFTDataList);
        }

        /// <summary>
        /// Loads data from streaming assets (Jon) and then downloads NFT's
        /// Coroutine created to wait for WebGL streaming assets load
        ///    Once done then continue with the regular downloads wait
        ///    Updates the NFT's
        /// </summary>
        /// <returns></returns>
        public IEnumerator loadNFTStreamingAssetsWebGL()
        {
            // Runs the nested loading coroutine to completion before any download is queued; this
            // method itself must be started with StartCoroutine.
            yield return LoadDataFromJsonEntriesToNFTDataWebGL(NFTDataList, NFTFrameGroups);

            // Download NFT IMAGES via load balancer
            DownloadNFTsViaLoadBalancer(NFTDataList);
        }

        #endregion

        #region Json streaming assets loads
        /// <summary>
        /// Coroutine for the (WebGL platform) only to wait for data from json streaming assets to load / fetch.
        ///  This path is taken when platform is set to WebGL
        /// </summary>
        /// <param name="nftDataList"></param>
        /// <param name="nftFrameGroups"></param>
        /// <param name="jsonEntries"></param>
        /// <returns></returns>
        public IEnumerator LoadDataFromJsonEntriesToNFTDataWebGL(List<NFTData> nftDataList, List<FrameGroup> nftFrameGroups, NFTEntries jsonEntries = null)
        {
            if (jsonEntries == null)
            {
                // Requires a non-empty list whose first frame has FrameData. Its Level string
                // picks which JSON file is read.
                string currentFloorLevel = nftDataList.FirstOrDefault().FrameData.Level;

                // Tries the file on disk first. This returns null with a warning when the path is
                // not a local file.
                jsonEntries = LoadJsonEntriesFromStreamingAssets(
                                    nftDataList.FirstOrDefault().FrameData.Level);

                string path = Application.streamingAssetsPath + "/" + jsonNFTDataEntriesFileName + currentFloorLevel + ".json";
                // A path containing "://" is a URL, so it is fetched with UnityWebRequest. A
                // successful fetch replaces whatever the disk attempt returned; a failed fetch
                // only logs, leaving jsonEntries from the disk attempt.
                if (path.Contains("://") || path.Contains(":///"))
                {
                    using (UnityWebRequest www = UnityWebRequest.Get(path))
                    {
                        yield return www.SendWebRequest();

                        if (www.result != UnityWebRequest.Result.Success)
                        {
                            Debug.Log(www.error);
                        }
                        else
                        {
                            byte[] result = www.downloadHandler.data;
                            // The response bytes are decoded to text with Encoding.Default before
                            // JsonUtility parses them into NFTEntries.
                            string jsonResult = Encoding.Default.GetString(result);
                            jsonEntries = JsonUtility.FromJson<NFTEntries>(jsonResult);
                        }
                    }
                }

                // Ends the coroutine without changing any frame when no entries or no floor layout
                // were loaded.
                if (jsonEntries == null || jsonEntries.floorEntries == null) yield break;

                // Grouping must run before applying entries. The cloned child frames have to be in
                // nftDataList already, so they can receive entries matched by their "root:index"
                // frame IDs.
                CreateGroupedFramesNFTdata(
                        nftDataList,
                        jsonEntries.floorEntries.ToList(),
                        nftFrameGroups);

                // Parse json
                ApplyJsonEntriesWithFloorLayoutToNFTData(
                        nftDataList,
                        jsonEntries.floorEntries.ToList(),
                        jsonEntries.nftEntries.ToList());
            }
        }

        /// <summary>
        /// Load json and apply json to NFT Data.
        /// When json related entries component is provided param (jsonEntries) then use that, else load Json streaming asset.
        /// This path is taken when platform is not WebGL, for example "Standalone", or "XR client", etc
        /// </summary>
        /// <param name="nftDataList"></param>
        /// <param name="nftFrameGroups"></param>
        /// <param name="jsonEntries"></param>
        public void LoadDataFromJsonEntriesToNFTData(List<NFTData> nftDataList, List<FrameGroup> nftFrameGroups, NFTEntries jsonEntries = null)
        {
            if (jsonEntries == null)
            {
                // Same precondition as the WebGL path: the list must not be empty. A missing file
                // stops here without touching any frame.
                jsonEntries = LoadJsonEntriesFromStreamingAssets(nftDataList.FirstOrDefault().FrameData.Level);
                if (jsonEntries == null) return;
            }

            // Without floor entries, nothing is grouped or applied, even if collection entries
            // exist.
            if (jsonEntries.floorEntries != null)
            {
                CreateGroupedFramesNFTdata(
                        nftDataList,
                        jsonEntries.floorEntries.ToList(),
                        nftFrameGroups);

                // Parse json
                ApplyJsonEntriesWithFloorLayoutToNFTData(
                        nftDataList,
                        jsonEntries.floorEntries.ToList(),
                        jsonEntries.nftEntries.ToList());
            }
        }
        #endregion

        #region Json
        /// <summary>
        /// Reads only from the local file system. It returns null when the file is absent;
        /// otherwise it returns the JsonUtility parse of the whole file.
        /// </summary>
        public NFTEntries LoadJsonEntriesFromStreamingAssets(string currentSceneNameLevel)
        {
            string path = Application.streamingAssetsPath + "/" + jsonNFTDataEntriesFileName + currentSceneNameLevel + ".json";
            if (!File.Exists(path))
            {
                Debug.LogWarning($"Streaming Asset file \"{path}\" Does not exist.");
                return null;
            }
            return JsonUtility.FromJson<NFTEntries>(File.ReadAllText(path));
        }
        #endregion

        #region Create Clones of Data
        /// <summary>
        /// Every frame carrying a FrameDataGroup becomes a group root with index 0 and its own
        /// FrameID as the group ID. The method then counts floor entries whose FrameID contains the
        /// root ID followed by ":", and creates that many children numbered 1 to n. For example,
        /// root "A3" with entries "A3:1" and "A3:2" gets children "A3:1" and "A3:2", placed right
        /// after it in the list.
        /// </summary>
        public void CreateGroupedFramesNFTdata(
                        List<NFTData> nftDataList,
                        List<FloorEntry> jsonDataFloorEntries,
                        List<FrameGroup> nftFrameGroups)
        {
            // FindAll returns a separate list taken before any insertion. The children created
            // below also carry FrameDataGroup, but they are not visited as roots in this loop.
            List<NFTData> nftDataGroups = nftDataList.FindAll(nftData => nftData.GetComponent<FrameDataGroup>() != null);

            foreach (var nftData in nftDataGroups)
            {
                FrameDataGroup rootFrameDataGroup = nftData.GetComponent<FrameDataGroup>();
                rootFrameDataGroup.FrameGroupID = nftData.FrameID;
                rootFrameDataGroup.index = 0;

                FrameGroup group = nftFrameGroups.FirstOrDefault(group => group.FrameGroupID == rootFrameDataGroup.FrameGroupID);
                if (group == null)
                {
                    nftFrameGroups.Add(new FrameGroup()
                    {
                        FrameGroupID = rootFrameDataGroup.FrameGroupID,
                        Frames = new List<FrameDataGroup>(),
                        CurrentIndex = 0
                    });
                    // The root is added to Frames only when its group is newly created, so it is
                    // always the group's first frame.
                    group = nftFrameGroups.Last();
                    group.Frames.Add(rootFrameDataGroup);
                }

                rootFrameDataGroup.FrameGroup = group;

                // Only the number of matching entries matters here. Children are numbered by
                // count, not by the suffixes written in the entries.
                var jsonGroupedEntries = jsonDataFloorEntries.FindAll(floorEntry => floorEntry.FrameID.Contains(nftData.FrameID + ":"));

                // For each json attached to the Frame with group Id
                int groupItemIndex = 0;
                foreach (var entry in jsonGroupedEntries)
                {
                    // Incremented before use, so children are numbered from 1; index 0 belongs to
                    // the root.
                    groupItemIndex++;

                    CreateGroupFrame(nftDataList, groupItemIndex, nftData, group);
                }
            }
        }

        /// <summary>
        /// Builds one group child under the root: a new GameObject with FrameData copied from the
        /// root and FrameID "root:index", an NFTData, and a FrameDataGroup. It inserts the child
        /// into nftDataList after the root and adds it to group.Frames when a group is given.
        /// nftFromCollection, when given, supplies URLs, token and media fields for the child.
        /// </summary>
        public NFTData CreateGroupFrame(
                        List<NFTData> nftDataList,
                        int groupItemIndex,
                        NFTData currentNftData,
                        FrameGroup group,
                        NFTData nftFromCollection = null,
                        string collectionName = null)
        {
            // Create child object of Frame Data
            GameObject newGroupItemFrame = new GameObject($"{currentNftData.name}{groupItemIndex}")
            {
                transform =
                {
                    parent = currentNftData.transform,
                    position = currentNftData.transform.position
                }
            };
            
            FrameData newGroupItemFrameData = newGroupItemFrame.AddComponent<FrameData>();
            newGroupItemFrameData.FrameLocation = currentNftData.FrameData.FrameLocation;
            newGroupItemFrameData.Format = currentNftData.FrameData.Format;
            newGroupItemFrameData.Level = currentNftData.FrameData.Level;
            newGroupItemFrameData.FrameID = $"{currentNftData.FrameID}:{groupItemIndex}";
            newGroupItemFrameData.QRBackgroundColor = currentNftData.FrameData.QRBackgroundColor;
            newGroupItemFrameData.QRForegroundColor = currentNftData.FrameData.QRForegroundColor;

            // Editor : update json entry
            if (!Application.isPlaying)
            {
                var floorFrame = newGroupItemFrame.AddComponent<FloorFrame>();
                floorFrame.FloorEntry.FrameID = newGroupItemFrameData.FrameID;
                floorFrame.FloorEntry.FrameFormat = newGroupItemFrameData.Format;
                
                if(nftFromCollection != null)
                {
                    floorFrame.FloorEntry.TokenID = collectionName == null ? nftFromCollection.TokenID : "";
                    floorFrame.FloorEntry.Collection = collectionName ?? "";
                }               
            }
            
            NFTData newGroupItemNFTData = newGroupItemFrame.AddComponent<NFTData>();
            // The lists start empty so that later GetKeyTexturePair lookups and Adds on this frame
            // work.
            newGroupItemNFTData.Images = new List<KeyTexturePair>();
            newGroupItemNFTData.Attributes = new List<KeyAttributePair>();
            newGroupItemNFTData.FrameData = newGroupItemFrameData;
            
            if (nftFromCollection != null)
            {
                newGroupItemNFTData.URLImage = nftFromCollection.URLImage;
                newGroupItemNFTData.URLCollection = nftFromCollection.URLCollection;
                newGroupItemNFTData.URLAnimation = nftFromCollection.URLAnimation;
                newGroupItemNFTData.URLPage = nftFromCollection.URLPage;
                newGroupItemNFTData.TokenID = nftFromCollection.TokenID;
                newGroupItemNFTData.CollectionName = nftFromCollection.CollectionName;
                newGroupItemNFTData.IsDataArray = nftFromCollection.IsDataArray;
                newGroupItemNFTData.MediaType = nftFromCollection.MediaType;
                newGroupItemNFTData.Author = nftFromCollection.Author;
            }

            FrameDataGroup newGroupItemFrameDataGroup = newGroupItemFrame.AddComponent<FrameDataGroup>();
            newGroupItemFrameDataGroup.NFTData = newGroupItemNFTData;
            newGroupItemFrameDataGroup.index = groupItemIndex;
            newGroupItemFrameDataGroup.FrameGroupID = currentNftData.FrameID;
            newGroupItemFrameDataGroup.FrameGroup = group;

            // Add new frame data to list from after root nft data (group attached position)
            // Insert from Root Data : Root Data position + 1 (+ index item )  => (0+1) = 1 , (0+2) = 2, etc...
            int rootNftDataIndex = nftDataList.IndexOf(currentNftData);
            // Children created in order 1, 2, 3 land contiguously after the root. For example,
            // with the root at index 4, child 1 goes to 5 and child 2 goes to 6.
            nftDataList.Insert(rootNftDataIndex + groupItemIndex, newGroupItemNFTData);

            // A null group is allowed; the child is then only linked through its FrameDataGroup
            // fields.
            if (group != null)
                group.Frames.Add(newGroupItemFrameDataGroup);

            return newGroupItemNFTData;
        }
        #endregion

        #region Apply values from stored json to NFT DATA
        /// <summary>
        /// -> NFTData Component Attached Array => Json Entries Array
        /// -> Why : Unity Engine Component can not be added via Json
        /// </summary>
        /// <param name="nftDataList"></param>
        /// <param name="jsonEntries"></param>
        public void ApplyJsonEntriesWithFloorLayoutToNFTData(List<NFTData> nftDataList, 
                                List<FloorEntry> jsonDataFloorEntries, 
                                List<NFTEntry> jsonDataCollectionEntries)
        {
            // Editor : update json entry
            if (!Application.isPlaying && nftDataList[0].GetComponent<FloorFrame>() != null)
            {
                for (var i = 0; i < nftDataList.Count; i++)
                {
                    FloorFrame floorFrame = nftDataList[i].GetComponent<FloorFrame>();
                    if (i < jsonDataFloorEntries.Count && floorFrame != null)
                    {
                        floorFrame.FloorEntry.TokenID = jsonDataFloorEntries[i].TokenID;
                        floorFrame.FloorEntry.Collection = jsonDataFloorEntries[i].Collection;
                        floorFrame.FloorEntry.FrameID = jsonDataFloorEntries[i].FrameID;
                        floorFrame.FloorEntry.FrameFormat = jsonDataFloorEntries[i].FrameFormat;
                    }
                }
            }
            
            // From Floor Layout data, use token id and collection and from Json Collections data,
            // apply Collections data to NFT Data, by attaching collection data to frame id assigned in json [FloorLayout] file.
            List<FloorEntry> floorlayoutHaveTokenIDsEntries = jsonDataFloorEntries.FindAll(entry => { return entry.TokenID != ""; });
            ApplyVersionJsonCollectionEntriesToNFTData(nftDataList, floorlayoutHaveTokenIDsEntries, jsonDataCollectionEntries);

            // Outside play mode, the collection-only pass is skipped, so frames that name only a
            // collection stay unfilled in the editor.
            if (!Application.isPlaying) return;
            
            // Collections only, then iterate by collection data, find eligible entries
            List<FloorEntry> collectionOnlysEntries = jsonDataFloorEntries.FindAll(entry => { return entry.TokenID == "" && entry.Collection != ""; });
            // This pass runs after the token pass, so tokens already placed on frames count as
            // taken when FindSuitableEntryFromCollection picks one.
            ApplyVersionJsonCollectionEntriesToNFTData(nftDataList, collectionOnlysEntries, jsonDataCollectionEntries);
        }

        /// <summary>
        /// For each floor entry, the method looks for a frame with the same FrameID, but only when
        /// the entry has a token. If one is found, the collection entry with that token is applied
        /// to it. Otherwise it picks a suitable collection entry for the entry's collection and
        /// applies it to the frame with the entry's FrameID. Missing matches are logged and
        /// skipped.
        /// </summary>
        private void ApplyVersionJsonCollectionEntriesToNFTData(List<NFTData> nftDataList,
            List<FloorEntry> floorlayoutEntries, List<NFTEntry> jsonDataCollectionEntries)
        {
            foreach (var jsonDataFloorEntry in floorlayoutEntries)
            {
                // Go Find NFTData with component attached that matches token ID from floor layout File Id.
                //      example: Token id = 1579_tID_
                NFTData nftData = nftDataList.FirstOrDefault(nftData =>
                {
                    // With an empty TokenID this predicate is false for every frame, so
                    // collection-only entries always go to the else branch.
                    return jsonDataFloorEntry.TokenID != "" && nftData.FrameID == jsonDataFloorEntry.FrameID;
                });

                // Editor : Identify [NFTData] by [floor layout] token data, fetch matched from Collections data.
                if (nftData != null)
                {
                    // Go find NFT Token ID inside NFT collections file.
                    NFTEntry collectionEntry =
                        jsonDataCollectionEntries.FirstOrDefault(entry => { return entry.TokenID == jsonDataFloorEntry.TokenID; });

                    if (collectionEntry == null)
                        Debug.LogWarning($"WARNING: NFT floor layout json Entry Token ID: [{jsonDataFloorEntry.TokenID}],  FRAME ID: [{jsonDataFloorEntry.FrameID}], did not find token id from JSON collections data. Skipping floor collection json entry.");

                    // A null collectionEntry still reaches this call; ApplyJsonEntryToNFTData
                    // rejects it through JsonEntryValid with a second warning.
                    ApplyJsonEntryToNFTData(collectionEntry, nftData);
                }
                // Layout as Collection
                else
                {
                    // Filter collections data before identifying what can fit the Frame in scene on layout
                    List<NFTEntry> eligibleFromCollections = jsonDataCollectionEntries.FindAll(collectionEntry
                          => { return collectionEntry.CollectionName == jsonDataFloorEntry.Collection; });

                    // The pick depends on the TokenIDs already on frames, and each apply writes
                    // one, so later entries see earlier picks. For example, with tokens T1 and T2
                    // both "Square" and two Square collection-only frames, the first frame gets T1
                    // and the second finds T1 taken and gets T2.
                    NFTEntry collectionEntry = FindSuitableEntryFromCollection(nftDataList, eligibleFromCollections, jsonDataFloorEntry);

                    nftData = nftDataList.FirstOrDefault(nft => { return nft.FrameID == jsonDataFloorEntry.FrameID; });
                    if (collectionEntry != null && nftData != null)
                    {
                        ApplyJsonEntryToNFTData(collectionEntry, nftData);
                    }
                    else
                    {
                        Debug.LogWarning($"WARNING: NFT floor layout json Entry from" +
                            $" -> Collection: [{jsonDataFloorEntry.Collection}]," +
                            $" Token ID: [{jsonDataFloorEntry.TokenID}]," +
                            $"  FRAME ID: [{jsonDataFloorEntry.FrameID}]," +
                            $" did not find a suitable entry for a frame in scene. Skipping floor collection json entry.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry, in collection order, whose token is not on any frame in
        /// nftDataList and whose frameFormat equals the floor entry's FrameFormat. It returns null
        /// when no entry qualifies.
        /// </summary>
        private NFTEntry FindSuitableEntryFromCollection(List<NFTData> nftDataList,
                                        List<NFTEntry> collectionEntries, FloorEntry floorEntry)
        {
            foreach (var collectionEntry in collectionEntries)
            {
                bool nftsHaveToken = nftDataList.Any(nft => nft.TokenID == collectionEntry.TokenID);
                if (nftsHaveToken == true) continue;

                // Check frame eligibility by Frame Format
                if (floorEntry.FrameFormat == collectionEntry.frameFormat)
                    return collectionEntry;
            }
            return null;
        }

        public void ApplyJsonEntryToNFTData(NFTEntry jsonDataEntry, NFTData nftData)
        {
            // Invalid or null entries are dropped here, and JsonEntryValid writes the warning.
            if (JsonEntryValid(jsonDataEntry) == false) return;

            if (nftData == null)
            {
                Debug.LogWarning($"WARNING: NFT data null. JSON FRAME ID: [{jsonDataEntry.frameID}], did not find a matching frame in scene. Skipping json entry");
                return;
            }

            // Check if json entry Url Image or Animation is set, and also that we allow to override
            if (nftData.URLImage == null || nftData.URLImage == String.Empty || OverrideEditorNFTDataUrl)
                nftData.URLImage = jsonDataEntry.urlImage;

            if (nftData.URLAnimation == null || nftData.URLAnimation == String.Empty || OverrideEditorNFTDataUrl)
                nftData.URLAnimation = jsonDataEntry.urlAnimation;

            if (nftData.URLPage == null || nftData.URLPage == String.Empty || OverrideEditorNFTDataUrl)
                nftData.URLPage = jsonDataEntry.urlPage;

            if (nftData.URLCollection == null || nftData.URLCollection == String.Empty || OverrideEditorNFTDataUrl)
                nftData.URLCollection = jsonDataEntry.urlCollection;

            nftData.Author = jsonDataEntry.Author;
            nftData.CollectionName = jsonDataEntry.CollectionName;
            nftData.TokenID = jsonDataEntry.TokenID;

            // Apply Keys for Attributes if null and Attributes Data
            if (jsonDataEntry.nftAttributes != null)
            {
                // Attributes are merged by Key. Unknown keys are appended, and known keys keep
                // their values unless OverrideEditorNFTDataAttributes is set. The frame's
                // Attributes list must already exist.
                foreach (var jsonEntryattribute in jsonDataEntry.nftAttributes)
                {
                    KeyAttributePair foundNftDataKeyAttributePair =
                        nftData.Attributes.GetKeyAttributePair(jsonEntryattribute.Key);

                    if (foundNftDataKeyAttributePair == null)
                        nftData.Attributes.Add(new KeyAttributePair(
                             jsonEntryattribute.Label,
                             jsonEntryattribute.Info,
                             jsonEntryattribute.Percentage,
                             jsonEntryattribute.Key));
                    else if (OverrideEditorNFTDataAttributes)
                    {
                        foundNftDataKeyAttributePair.Label = jsonEntryattribute.Label;
                        foundNftDataKeyAttributePair.Info = jsonEntryattribute.Info;
                        foundNftDataKeyAttributePair.Percentage = jsonEntryattribute.Percentage;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects a null entry, or an entry whose urlImage or urlPage is the empty string, and
        /// logs the entry's token, format and URLs when it is not null.
        /// </summary>
        private bool JsonEntryValid(NFTEntry jsonDataEntry)
        {
            if (jsonDataEntry == null ||
               jsonDataEntry.urlImage == String.Empty ||
               jsonDataEntry.urlPage == String.Empty)
            {
                StringBuilder errorText = new StringBuilder();
                errorText.Append($"WARNING: non-valid NFT json entry detected: URL Image, or URL Page is missing. Skipping non - valid json entry.\n");
                if (jsonDataEntry != null)
                {
                    errorText.Append($"     TokenID: {jsonDataEntry.TokenID}\n" +
                                     $"    FrameFormat: {jsonDataEntry.frameFormat}\n" +
                                     $"     Url Image: {jsonDataEntry.urlImage}\n" +
                                     $"     Url Page: {jsonDataEntry.urlPage}");
                }
                Debug.LogWarning(errorText);
                return false;
            }
            return true;
        }
        #endregion

        #region Download NFTs
        /// <summary>
        /// Downloads NFT's via load balancer
        /// ignoreEmptyFrames: Used to skip application of default textures or wait for each downloaded NFTs
        ///
        /// addToLoad: add to the existing load queue instead of creating a new load balancer
        /// </summary>
        /// <param name="nftDataList"></param>
        /// <param name="ignoreEmptyFrames"></param>
        /// <param name="addToLoad"></param>
        public void DownloadNFTsViaLoadBalancer(List<NFTData> nftDataList, bool ignoreEmptyFrames = false, bool addToLoad = false)
        {
            // The load balancer is given this component, the concurrency setting, and
            // HandleResponseFromLoadBalancer as the callback for every finished request.
            if (addToLoad == false)
                loader = new NFTStreamLoadBalancer<NFTData>(
                                this,
                                MaxNumOfNftDownloadAtOnce,
                                HandleResponseFromLoadBalancer);

            nftDataList.ForEach(nftData =>
            {
                // Frames that already have a texture, or whose image URL is empty or not
                // whitelisted, get no requests at all.
                if (PrepNftTextureKey(nftData) == true)
                {
                    // A video animation URL is handled by the VideoStreamer added here, so only
                    // the preview image is downloaded for it.
                    var (VideoStreamerUsed, AudioStreamerUsed) = ParsePreDownloadStream(nftData);
                    if (VideoStreamerUsed == true)
                        Debug.Log($"Skip Downloading data array, Stream URL detected for FrameID: {nftData.FrameID}. Downloading preview image only.");

                    // Reset so that HandleResponseFromLoadBalancer treats the next texture failure
                    // as the first one and tries its data-array path.
                    nftData.IsDataArray = false;

                    // Why give 1 image Url if we have audio to stream? We need a preview with (Optional Image/url/thumbnail), so if we don't have a url for image, then just continue.. skip the image download
                    loader.AddTask(LoadImageViaBalancer(nftData.URLImage), nftData);

                    if (AudioStreamerUsed == true)
                        loader.AddTask(LoadAudioViaBalancer(nftData.URLAnimation, nftData.MediaType), nftData);
                }
            });

            // When ignoreEmptyFrames is true, there is no wait coroutine, so neither
            // NFTsFinishedDownloading nor the placeholder step happens for this call.
            if (ignoreEmptyFrames == false)
            {
                StartCoroutine(WaitForImagesToDownload());
            }
        }
        #endregion

        #region Download Subroutines 
        public bool PrepNftTextureKey(NFTData nftData)
        {
            if (nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE) != null &&
                nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture != null)
                return false; //Do not redownload

            // Whitelist url list to avoid non asked URL's
            if (nftData.URLImage != null && nftData.URLImage != "" &&
                UrlWhiteList.Any(urlWhite => nftData.URLImage.StartsWith(urlWhite)))
            {
                if (nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE) == null)
                    nftData.Images.Add(new KeyTexturePair(TextureKeys.NFT_IMAGE));

                return true;
            }

            Debug.LogWarning($"WARNING!!!! non white listed url detected on FrameID: {nftData.FrameID}, URL = {nftData.URLImage}");
            return false;
        }

        /// <summary>
        /// An empty or null animation URL yields (false, false). Otherwise SetMediaTypeFromUrl sets
        /// the frame's MediaType from that URL. A video type gets a VideoStreamer, added only once,
        /// and an audio type gets an AudioStreamer, reused or added. The flags are returned even
        /// when the streamer already existed.
        /// </summary>
        public (bool VideoStreamUsed, bool AudioStreamUsed) ParsePreDownloadStream(NFTData nftData)
        {
            bool VideoStreamUsed = false;
            bool AudioStreamUsed = false;

            if (nftData.URLAnimation == null || nftData.URLAnimation == "")
                return (VideoStreamUsed, AudioStreamUsed);

            bool mediaTypeFound = nftData.SetMediaTypeFromUrl(nftData.URLAnimation);

            if (mediaTypeFound == true && nftData.IsVideoStreamMediaType())
            // If media of media type [MP4,AVI,WEBM,OGV,BMV,Quicktime] Start streaming Video.
            {
                VideoStreamUsed = true;
                if (nftData.gameObject.GetComponent<VideoStreamer>() == null)
                {
                    VideoStreamer vs = nftData.gameObject.AddComponent<VideoStreamer>();
                    vs.SetVideoRendererMode(UnityEngine.Video.VideoRenderMode.MaterialOverride);
                    vs.InitDisplay(nftData);

                    // Playback starts automatically on prepare only when the object has a
                    // Renderer.
                    if (nftData.GetComponent<Renderer>() != null)
                    {
                        vs.videoPlayer.prepareCompleted += ((videoPlayer) =>
                        {
                            videoPlayer.Play();
                        });
                    }
                }
            }
            else if(mediaTypeFound == true && nftData.IsAudioMediaType())
            // If Audio Media type [WAV, MP3, OGG, and more]
            {
                AudioStreamUsed= true;
                AudioStreamer ass = nftData.GetComponent<AudioStreamer>();
                if(ass == null)
                    ass = nftData.gameObject.AddComponent<AudioStreamer>();
                ass.InitDisplay(nftData);
            }
            return (VideoStreamUsed,AudioStreamUsed);
        }

        /// <summary>
        /// Polls once per frame until the loader reports no active requests. The event fires before
        /// placeholders are set, so its listeners still see empty frames without them.
        /// </summary>
        IEnumerator WaitForImagesToDownload()
        {
            while (loader.ActiveRequests > 0)
            {
                yield return null;
            }
            NFTsFinishedDownloading?.Invoke();

            // Set Default
            SetEmptyFramesToDefault();
        }

        /// <summary>
        /// A texture handler is attached so that DownloadHandlerTexture.GetContent can read the
        /// result in the response handler.
        /// </summary>
        UnityWebRequest LoadImageViaBalancer(string aURL)
        {
            UnityWebRequest www = UnityWebRequest.Get(aURL);
            www.downloadHandler = new DownloadHandlerTexture();
            return www;
        }

        /// <summary>
        /// An audio clip handler is attached so that DownloadHandlerAudioClip.GetContent yields the
        /// clip in the response handler.
        /// </summary>
        UnityWebRequest LoadAudioViaBalancer(string aURL, MediaTypes mediaType)
        {
            UnityWebRequest www = UnityWebRequest.Get(aURL);
            www.downloadHandler = new DownloadHandlerAudioClip(aURL, mediaType);
            return www;
        }

        /// <summary>
        /// On failure, the first attempt marks the frame as a data array. It then works out the
        /// media type, from the frame or by sniffing the received bytes, and parses those bytes as
        /// GIF or WebP; a second failure gives up. No new request is sent. On success, the response
        /// is applied as an image texture or an audio clip, depending on which URL it came from.
        /// </summary>
        void HandleResponseFromLoadBalancer(UnityWebRequestAsyncOperation aResponse, NFTData nftData)
        {
            if (aResponse.webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning($"Failed as Texture download on FrameID: {nftData.FrameID}, [{aResponse.webRequest.result}, {aResponse.webRequest.error}], URL: {aResponse.webRequest.url}, DATA: {aResponse.webRequest.downloadedBytes} bytes");

                // Re-Try download only when download as NON data array type of file (Not tested for non web gl media types)
                if (nftData.IsDataArray == false)
                {
                    nftData.IsDataArray = true;

                    Debug.LogWarning($"Retry as Data Array (gif or webp, etc) on FrameID: {nftData.FrameID}");

                    //Set Media type from respons url from file type MP4,MP3,etc
                    MediaTypes MediaType = nftData.MediaType;
                    // A type already set, for example from the animation URL, skips header
                    // sniffing of the received bytes.
                    if (MediaType == MediaTypes.UNKNOWN)
                    {
                        MediaType = IdentifyDownloadedDataArray(nftData, aResponse.webRequest.downloadHandler.nativeData);
                    }

                    if (MediaType != MediaTypes.UNKNOWN)
                    {
                        // This copies the downloaded bytes into a Persistent NativeArray, owned by
                        // nftData for a GIF or WebP until CleanUpArrayData disposes it, and
                        // released at once for other types. The request's own buffer is not kept.
                        ParseDownloadedDataArray(nftData, new NativeArray<byte>(aResponse.webRequest.downloadHandler.nativeData.ToArray(), Allocator.Persistent));

                        // Bytes with neither header come back as TEXTURE, so the copy is disposed
                        // and dataArray is left unchanged. A frame with no earlier array then ends
                        // in this warning.
                        if (nftData.dataArray.Length == 0)
                        {
                            Debug.LogWarning($"Data Array format not supported. Giving up downloading on FrameID: {nftData.FrameID}");
                            return;
                        }

                        // Trigger event to refresh NFT Wall..
                        NFTDownloaded?.Invoke();
                    }
                }
                else
                {
                    Debug.LogWarning($"Giving up downloading on FrameID: {nftData.FrameID}");
                }
                return; // leave and try next url in list
            }
       
            Debug.Log($"Completed on FrameID: {nftData.FrameID},  URL: {aResponse.webRequest.url},  DATA: {aResponse.webRequest.downloadedBytes} bytes");

            // A frame already turned into a data array with no animation URL keeps its array-based
            // display; the texture from this response is not applied.
            if (nftData.IsDataArray == true && nftData.URLAnimation == "")
            {
                if (nftData.dataArray.Length == 0)
                {
                    Debug.LogWarning($"Data Array format not supported. Giving up downloading on FrameID: {nftData.FrameID}");
                }
                return;
            }

            // Texture Type
            if (aResponse.webRequest.url == nftData.URLImage)
            {
                // The NFT_IMAGE pair exists because PrepNftTextureKey added it before the request
                // was queued.
                nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture = DownloadHandlerTexture.GetContent(aResponse.webRequest);

                CreateSpriteForImageNFTData(nftData);
                // Of the three, only the SpriteRenderer path may rescale a Square frame; the UI
                // image is created with skipScaling.
                CreateUIImageSpriteForImageNFTData(nftData, skipScaling: true);
                CreateMeshTextureForImageNFTData(nftData);

                // Trigger event to refresh NFT Wall..
                NFTDownloaded?.Invoke();
            }
            // Audio Type
            else if (aResponse.webRequest.url == nftData.URLAnimation && nftData.IsAudioMediaType())
            {
                CreateAudioNFTData(nftData, DownloadHandlerAudioClip.GetContent(aResponse.webRequest));
            }
        }

        /// <summary>
        /// Checks for a GIF header first and then a WebP header, storing the found type on the
        /// frame. For any other bytes it returns TEXTURE without changing MediaType.
        /// </summary>
        public MediaTypes IdentifyDownloadedDataArray(NFTData nftData, NativeArray<byte>.ReadOnly nativeData)
        {
            if (B83.Image.GIF.GIFLoader.GifFileHeaderFound(nativeData))
            {
                nftData.MediaType = MediaTypes.GIF;
                return nftData.MediaType;
            }

            if (WebP.WebPExtensions.GetWebPHeaderFound(nativeData))
            {
                nftData.MediaType = MediaTypes.WEBP;
                return nftData.MediaType;
            }

            return MediaTypes.TEXTURE;
        }

        /// <summary>
        /// For GIF or WebP, the NativeArray is stored as the frame's dataArray, which takes
        /// ownership of it, and the matching streamer is started. All other types dispose the
        /// array. Returns true for GIF, WebP and audio types, and false otherwise.
        /// </summary>
        public bool ParseDownloadedDataArray(NFTData nftData, NativeArray<byte> nativeData)
        {
            if (nftData.MediaType == MediaTypes.GIF)
            {
                nftData.IsDataArray = true;
                nftData.dataArray = nativeData;
                CreateGifImageNFTData(nftData);

                return true;
            }

            if (nftData.MediaType == MediaTypes.WEBP)
            {
                nftData.IsDataArray = true;
                nftData.dataArray = nativeData;
                CreateWebPImageNFTData(nftData);

                return true;
            }

            // Other types keep no bytes, so the copy is released here. An audio type is only
            // flagged as a data array, and the clip is set in CreateAudioNFTData.
            nativeData.Dispose();
            if (nftData.IsAudioMediaType())
            {
                nftData.IsDataArray = true;
                return true;
            }
            return false;
        }
        #endregion

        #region Create Content for Different "Frame Types"
        /// <summary>
        /// Requires a SpriteRenderer that already has a sprite. The new sprite keeps the object's
        /// origin at the same relative spot: bounds centered at 0 give pivot 0.5, and bounds from 0
        /// to 1 (center 0.5, extents 0.5) give -0.5/0.5/2+0.5 = 0. ppu keeps the old pixels per
        /// unit; a 512 px sprite spanning 5.12 units gives 100, so a 1024 px texture becomes 10.24
        /// units wide.
        /// </summary>
        public void CreateSpriteForImageNFTData(NFTData nftData, Texture2D nftImage = null, bool skipScaling = false)
        {
            if (nftData.GetComponent<SpriteRenderer>() == null) return;

            var sprite = nftData.GetComponent<SpriteRenderer>().sprite;

            // calculate new pivot
            Bounds b = sprite.bounds;
            var pivotx = -b.center.x / b.extents.x / 2 + 0.5f;
            var pivoty = -b.center.y / b.extents.y / 2 + 0.5f;
            var ppu = sprite.textureRect.width / b.size.x;

            if (nftImage == null) nftImage = nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture;

            nftData.GetComponent<SpriteRenderer>().sprite = Sprite.Create(nftImage,
                new Rect(0, 0, nftImage.width, nftImage.height),
                new Vector2(pivotx, pivoty),
                ppu);

            // (!) Editor Scale Ads space (Starting with 166cm/166cm for square) can be changed
            if (!skipScaling && nftData.FrameData != null && nftData.FrameData.Format == "Square")
                nftData.transform.localScale = new Vector3(0.166f, 0.166f, 0.166f);
        }

        /// <summary>
        /// Same pivot and pixels-per-unit rule as the SpriteRenderer version, applied to a UI Image
        /// that already holds a sprite.
        /// </summary>
        public void CreateUIImageSpriteForImageNFTData(NFTData nftData, Texture2D nftImage = null, bool skipScaling = false)
        {
            if (nftData.GetComponent<Image>() == null) return;

            var sprite = nftData.GetComponent<Image>().sprite;

            // calculate new pivot
            Bounds b = sprite.bounds;
            var pivotx = -b.center.x / b.extents.x / 2 + 0.5f;
            var pivoty = -b.center.y / b.extents.y / 2 + 0.5f;
            var ppu = sprite.textureRect.width / b.size.x;

            if (nftImage == null) nftImage = nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture;

            nftData.GetComponent<Image>().sprite = Sprite.Create(nftImage,
                new Rect(0, 0, nftImage.width, nftImage.height),
                new Vector2(pivotx, pivoty),
                ppu);

            // (!) Editor Scale Ads space (Starting with 166cm/166cm for square) can be changed
            if (!skipScaling && nftData.FrameData != null && nftData.FrameData.Format == "Square")
                nftData.transform.localScale = new Vector3(0.166f, 0.166f, 0.166f);
        }

        public void CreateMeshTextureForImageNFTData(NFTData nftData, Texture2D nftImage = null,
            string format = null, bool ignoreCropping = false, bool ignoreSavingCropping = false)
        {
            if (nftData.GetComponent<MeshRenderer>() == null) return;

            if (nftImage == null) nftImage = nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture;

            // In play mode, .material gives this renderer its own material instance. In the
            // editor, sharedMaterial is changed instead, which affects every renderer using that
            // material.
            if (Application.isPlaying)
                nftData.GetComponent<MeshRenderer>().material.mainTexture = nftImage;
            else
                nftData.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = nftImage;
        }

        /// <summary>
        /// Creates the gif preview (image of the gif type of file) for NFT Frame.
        ///  Also stream gif into GifStreamer component.
        /// </summary>
        /// <param name="nftData"></param>
        /// <param name="nftImage"></param>
        public void CreateGifImageNFTData(NFTData nftData, Texture2D nftImage = null)
        {
            // Add image option if provided will always take prio first
            if (nftImage != null)
            {
                // A given image needs an existing NFT_IMAGE pair and a MeshRenderer on the frame.
                nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture = nftImage;

                if (Application.isPlaying)
                    nftData.GetComponent<MeshRenderer>().material.mainTexture = nftImage;
                else
                    nftData.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = nftImage;
            }

            if (nftData.GetComponent<GifStreamer>() == null)
            {
                nftData.gameObject.AddComponent<GifStreamer>();
            }
            GifStreamer gs = nftData.GetComponent<GifStreamer>();

            // Streaming starts only when dataArray holds bytes. Once loaded, the frame's NFT_IMAGE
            // texture becomes the streamer's display texture.
            if (nftData.dataArray.Length > 0 && gs != null)
            {
                gs.StartAsyncLoadOfGif(nftData.dataArray);
                gs.GifLoaded += () =>
                {
                    nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture =
                            nftData.GetComponent<GifStreamer>().DisplayTexture();
                };
            }
        }

        /// <summary>
        /// Add streaming to NFTData
        /// </summary>
        /// <param name="nftData"></param>
        public void CreateWebPImageNFTData(NFTData nftData)
        {
            // Adds at most one WebPStreamer. When loading finishes, its display texture is stored
            // only if an NFT_IMAGE pair exists.
            if (nftData.GetComponent<WebPStreamer>() == null)
            {
                nftData.gameObject.AddComponent<WebPStreamer>();
            }
            WebPStreamer ws = nftData.GetComponent<WebPStreamer>();

            if (nftData.dataArray.Length > 0 && ws != null)
            {
                ws.StartAsyncLoadOfWebP(nftData.dataArray);

                ws.WebPLoaded += () =>
                {
                    if (nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE) != null)
                    {
                        nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture =
                            nftData.GetComponent<WebPStreamer>().DisplayTexture();
                    }
                };
            }
        }

        public void CreateAudioNFTData(NFTData nftData, AudioClip audioClip, Texture2D nftImage = null)
        {
            // Add image option if provided will always take prio first
            if (nftImage != null)
            {
                nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture = nftImage;

                if (Application.isPlaying)
                    nftData.GetComponent<MeshRenderer>().material.mainTexture = nftImage;
                else
                    nftData.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = nftImage;
            }

            // Reuses an existing AudioStreamer or adds one, reinitializes it for this frame, and
            // sets the clip on both its audio source and its audioClip field.
            AudioStreamer audioStreamer = nftData.GetComponent<AudioStreamer>();
            if (audioStreamer == null)
            {
                audioStreamer = nftData.gameObject.AddComponent<AudioStreamer>();
            }

            audioStreamer.InitDisplay(nftData);
            audioStreamer.audioSource.clip = audioClip;
            audioStreamer.audioClip = audioClip;
        }

        /// <summary>
        /// Cleans up and removes the DataArrayBasedMedia component, using deferred Destroy in play
        /// mode and DestroyImmediate in the editor, where Destroy cannot be used. It then disposes
        /// the frame's bytes and resets it to a plain texture, so a later download takes the normal
        /// image path.
        /// </summary>
        public void CleanUpArrayData(NFTData nftData)
        {
            if (nftData.GetComponent<DataArrayBasedMedia>() != null)
            {
                nftData.GetComponent<DataArrayBasedMedia>().CleanUp();

                if (Application.isPlaying)
                {
                    Destroy(nftData.GetComponent<DataArrayBasedMedia>());
                }
                else
                {
                    DestroyImmediate(nftData.GetComponent<DataArrayBasedMedia>());
                }
            }

            // Disposes only an array that was created and holds bytes; a default NativeArray has
            // length 0 and is skipped.
            if (nftData.dataArray.Length > 0 && nftData.dataArray.IsCreated == true)
            {
                nftData.dataArray.Dispose();
            }

            nftData.IsDataArray = false;
            nftData.MediaType = MediaTypes.TEXTURE;
        }

        /// <summary>
        /// Works on NFTDataList, not on the list given to the download call. Only frames whose
        /// URLImage is exactly "" get a placeholder, chosen by format and applied to sprite, UI
        /// image and mesh without rescaling.
        /// </summary>
        void SetEmptyFramesToDefault()
        {
            NFTDataList.ForEach(nftData =>
            {
                if (nftData.URLImage == "")
                {
                    if (nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE) == null)
                        nftData.Images.Add(new KeyTexturePair(TextureKeys.NFT_IMAGE));

                    var newTex = nftImageComingSoonSquare;
                    if (nftData.FrameData.Format == "Card")
                    {
                        newTex = nftImageComingSoonCard;
                    }else if(nftData.FrameData.Format == "Wide")
                    {
                        newTex = nftImageComingSoonWide;
                    }
                    nftData.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE).Texture = newTex;

                    CreateSpriteForImageNFTData(nftData, skipScaling: true);
                    CreateUIImageSpriteForImageNFTData(nftData, skipScaling: true);
                    CreateMeshTextureForImageNFTData(nftData, ignoreCropping: true, ignoreSavingCropping: true);
                }
            });
        }
        #endregion
    }
    #endregion
}
