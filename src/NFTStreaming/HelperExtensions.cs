/*
 * Extension methods for several jobs: lookups by key in the serializable pair lists and NFTData
 * lists, array element removal, media type tests, media type detection from a URL, and copying
 * NFTData objects under another root. Each lookup returns the first match, or null when nothing
 * matches. GetOriginalTexturesOnNFTDataList and RestoreOriginalTexturesOnNFTDataList work as a
 * pair. The first records the main texture of each MeshRenderer item in list order, and the second
 * puts those textures back by walking the same list in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NFTStreaming
{
    public static class HelperExtensions
    {
        public static KeyAttributePair GetKeyAttributePair(this List<KeyAttributePair> keyAttributePair, string Key)
        {
            // With duplicate keys the earliest entry wins; the comparison is exact, case-sensitive
            // string equality.
            return keyAttributePair.FirstOrDefault(kap => kap.Key == Key);
        }
        public static KeyTexturePair GetKeyTexturePair(this List<KeyTexturePair> keyTexturePairs, TextureKeys Key)
        {
            return keyTexturePairs.FirstOrDefault(ktp => ktp.Key == Key);
        }
        public static KeyRawImagePair GetKeyRawImagePair(this List<KeyRawImagePair> keyRawImagePairs, TextureKeys Key)
        {
            return keyRawImagePairs.FirstOrDefault(krip => krip.Key == Key);
        }

        public static KeyTextAttribute GetKeyTextAttribute(this List<KeyTextAttribute> keyTextAttributes, string Key)
        {
            return keyTextAttributes.FirstOrDefault(kta => kta.Key == Key);
        }
        /// <summary>
        /// Matches on FrameID; GetNFTDataByTokenID below does the same on TokenID.
        /// </summary>
        public static NFTData GetNFTData(this List<NFTData> nftDataList, string frameID) { 
            return nftDataList.FirstOrDefault(kta => kta.FrameID == frameID);
        }
        public static NFTData GetNFTDataByTokenID(this List<NFTData> nftDataList, string tokenID)
        {
            return nftDataList.FirstOrDefault(kta => kta.TokenID == tokenID);
        }
        /// <summary>
        /// Returns a new array one element shorter, without the element at index, and leaves source
        /// unchanged. index must lie in 0..Length-1 and source must not be empty. For a length 4
        /// array and index 1, element 0 is copied first, then elements 2 and 3 go to positions 1
        /// and 2.
        /// </summary>
        public static T[] RemoveAt<T>(this T[] source, int index)
        {
            T[] dest = new T[source.Length - 1];
            // The guards skip a copy when the removed element is the first or the last.
            if (index > 0)
                System.Array.Copy(source, 0, dest, 0, index);

            if (index < source.Length - 1)
                System.Array.Copy(source, index + 1, dest, index, source.Length - index - 1);

            return dest;
        }
        /// <summary>
        /// Audio means MP3, WAV or OGG. The overload taking a MediaTypes tests that value and
        /// ignores the one stored on nftData.
        /// </summary>
        public static bool IsAudioMediaType(this NFTData nftData) {
            return IsAudioMediaType(nftData,nftData.MediaType);
        }
        public static bool IsAudioMediaType(this NFTData nftData, MediaTypes mediaType ) {
            return ( MediaTypes.MP3 == mediaType || MediaTypes.WAV == mediaType || MediaTypes.OGG == mediaType );
        }

        /// <summary>
        /// Video streams are MP4, WEBM, M4V and VP8, tested the same way as the audio types.
        /// </summary>
        public static bool IsVideoStreamMediaType(this NFTData nftData)
        {
            return IsVideoStreamMediaType(nftData, nftData.MediaType);
        }
        public static bool IsVideoStreamMediaType(this NFTData nftData, MediaTypes mediaType)
        {
            return (mediaType == MediaTypes.MP4 || mediaType == MediaTypes.WEBM || mediaType == MediaTypes.M4V || mediaType == MediaTypes.VP8);
        }

        /// <summary>
        /// Tries the MediaTypes members in ascending value order and takes the first whose
        /// lowercase name, preceded by a dot, appears anywhere in Url. A URL ending in song.mp3
        /// gives MP3 unless an earlier member's name also appears. Returns false and leaves
        /// MediaType unchanged when no name appears.
        /// </summary>
        public static bool SetMediaTypeFromUrl(this NFTData nftData, string Url) {
            bool hasSet = false;

            foreach (MediaTypes mediaType in System.Enum.GetValues(typeof(MediaTypes))) {
                if (Url.Contains("." + System.Enum.GetName(typeof(MediaTypes), mediaType).ToLower())) {
                    hasSet = true;
                    nftData.MediaType = mediaType;
                    break;
                }
            }
            return hasSet;

        }
        /// <summary>
        /// Create a copy of nftDataList placed in a child of a root gameobject
        /// </summary>
        /// <param name="streamManager">nftstreammanager that has the main nftdatalists</param>
        /// <param name="rootCopiedNftData">root gameobject to create copied nftdata to be placed in its child nodes</param>
        /// <returns></returns>

        public static List<NFTData> DeepCopyOfNFTDataList(this NFTStreamManager streamManager, GameObject rootCopiedNftData) {
            
            List<NFTData> copiedNFTData = new List<NFTData>();

            streamManager.NFTDataList.ForEach(
                nft => {
                    // The clone is first created under the original, so it starts with the
                    // original's local layout, and is then moved under rootCopiedNftData.
                    GameObject newNFT = GameObject.Instantiate(nft.gameObject, nft.transform, worldPositionStays: false);

                    // UI objects are reparented with SetParent keeping their world placement;
                    // other objects go through transform.parent, which also keeps world placement.
                    if (newNFT.GetComponent<RectTransform>() != null) {
                        newNFT.GetComponent<RectTransform>().SetParent(
                                rootCopiedNftData.transform,
                                worldPositionStays: true
                            );
                    }
                    else {
                        newNFT.transform.parent = rootCopiedNftData.transform;
                    }

                    // Mesh copies get the original's world position and rotation and a new
                    // Material built from the shared one. Later texture changes on the copy
                    // therefore leave the original's material alone.
                    if (nft.GetComponent<MeshRenderer>()) {
                        newNFT.transform.transform.position = nft.transform.position;
                        newNFT.transform.transform.rotation = nft.transform.rotation;
                        newNFT.transform.localScale = nft.transform.localScale;
                        newNFT.GetComponent<MeshRenderer>().sharedMaterial = new Material(nft.GetComponent<MeshRenderer>().sharedMaterial);
                        newNFT.GetComponent<MeshFilter>().sharedMesh = nft.GetComponent<MeshFilter>().sharedMesh;
                        newNFT.GetComponent<MeshRenderer>().sortingOrder = 1;

                    }
                    // Sprite copies are drawn with sortingOrder 1 and given a fixed uniform scale.
                    if (nft.GetComponent<SpriteRenderer>()) {                        
                        newNFT.GetComponent<SpriteRenderer>().sortingOrder = 1;
                        newNFT.transform.localScale = new Vector3(0.166f, 0.166f, 0.166f);
                    }
                    // The result is in the same order as NFTDataList and holds each clone's
                    // NFTData, or null for a clone that has none.
                    copiedNFTData.Add(newNFT.GetComponent<NFTData>());
                }
            );
            return copiedNFTData;
        }
        /// <summary>
        /// Create a copy of nftData placed in a child of a root gameobject
        /// </summary>
        /// <param name="nftData">nftdata to copy</param>
        /// <param name="rootCopiedNftData">root gameobject to create copied nftdata to be placed in its child nodes</param>
        /// <returns></returns>
        public static NFTData DeepCopyNFTData(this NFTData nftData, GameObject rootCopiedNftData)
        {
            // Unlike the list version, this sets the fixed scale on every copy, whatever renderer
            // it has.
            GameObject newNFT = GameObject.Instantiate(nftData.gameObject, nftData.transform, worldPositionStays: false);

            newNFT.transform.parent = rootCopiedNftData.transform;

            if (newNFT.GetComponent<SpriteRenderer>() != null)
            {
                newNFT.GetComponent<SpriteRenderer>().sortingOrder = 1;
            }
            newNFT.transform.localScale = new Vector3(0.166f, 0.166f, 0.166f);

            return newNFT.GetComponent<NFTData>();
        }
        public static List<Texture2D> GetOriginalTexturesOnNFTDataList(this NFTStreamManager streamManager, GameObject rootCopiedNftData)
        {

            List<Texture2D> originalTextures = new List<Texture2D>();

            streamManager.NFTDataList.ForEach(
                item => {                    
                    if (item.GetComponent<MeshRenderer>()) {
                        // Items without a MeshRenderer add nothing, so the list can be shorter
                        // than NFTDataList. The cast throws when the main texture is not a
                        // Texture2D, and a missing texture is stored as null.
                        originalTextures.Add((Texture2D)item.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
                    }                    
                }
            );
            return originalTextures;
        }
        public static void RestoreOriginalTexturesOnNFTDataList(this NFTStreamManager streamManager, List<Texture2D> orginalTextures)
        {
            // index advances only on MeshRenderer items, matching the order
            // GetOriginalTexturesOnNFTDataList recorded, so NFTDataList must still hold the same
            // items in the same order. If the second and fourth items have renderers, they receive
            // entries 0 and 1.
            int index = 0;
            streamManager.NFTDataList.ForEach(
                item => {
                    if (item.GetComponent<MeshRenderer>())
                    {
                        item.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = orginalTextures[index];
                        index ++;
                    }
                }
            );
        }        
    }
}
