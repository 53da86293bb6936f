/*
 * Fills a world-space NFT panel from one NFTData record: image slots, a generated QR code, link
 * text and attribute labels, and for WebP media a live feed of decoded frames. ShowUI always
 * begins with ClearPreviousFrameInfo, which unsubscribes the stored frame handler, undoes any
 * image flip and blanks every slot, so panels never mix content from two items. NextNFT and
 * PrevNFT step a shared FrameGroup index with wrap-around and pass the chosen frame's data back
 * into ShowUI.
 */
using NFTStreaming;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NFTDisplayController : MonoBehaviour
{
    #region Properties
    // NFTLogic
    [Header("NFTLogic")]
    public Texture2D QRLogo;
    public TMP_Text URLCollection;
    public URLOpener URLOpener;
    /// <summary>
    /// Slots are matched to the data's textures by key; a texture whose key has no slot here is
    /// skipped.
    /// </summary>
    public List<KeyRawImagePair> UIImages;
    public List<KeyTextAttribute> UIAttributes;
    public NFTData nftData;
    /// <summary>
    /// Shown and opened whenever no item is displayed, including after ShowUI returns early on an
    /// item with no image URL.
    /// </summary>
    public string defaultUrl = "https://opensea.io/collection/example-collection";
    // The WebP streamer whose frames the image shows, and the handler it was given.
    WebPStreamer webPStreamerShown;
    Action<Texture2D> showWebPFrame;
    #endregion

    #region NFTController Logic

    /// <summary>
    /// Slots are cleared before the image URL check, so an item without one leaves the panel blank
    /// with the default link.
    /// </summary>
    public void ShowUI(NFTData nFTData)
    {
        ClearPreviousFrameInfo();

        nftData = nFTData;

        if (nFTData.URLImage == "")
        {
            return;
        }
        // Keeps the group's CurrentIndex on this item, so a later Next or Prev steps from whatever
        // ShowUI showed last.
        SetCurrentNFT();
        nFTData.Images.ForEach((tex) =>
        {
            //Not the cleanest way but it works and it's refactored so it's easy to add textures when needed.
            var UIImage = UIImages.GetKeyRawImagePair(tex.Key);
            if (UIImage != null)
            {
                UIImage.RawImage.texture = tex.Texture;

                // For non-still media the static texture is a placeholder until UrlStreamDisplay
                // routes streamed frames into the same slot.
                if (tex.Key == TextureKeys.IMAGE && nftData.MediaType != MediaTypes.IMAGE)
                {
                    UrlStreamDisplay(nFTData, UIImage);
                }
            }
        });

        // A QR texture supplied with the data takes precedence; one is generated only when none
        // exists and there is a page URL.
        if (nFTData.Images.GetKeyTexturePair(TextureKeys.QR_BARCODE) == null && nFTData.URLPage != "")
        {
            // The code is generated at the slot's current pixel size, so a 256 by 256 rect gives a
            // 256 by 256 texture.
            RawImage qrBorder = UIImages.GetKeyRawImagePair(TextureKeys.QR_BARCODE).RawImage;             
            Rect qrRect = qrBorder.rectTransform.rect;
            Texture2D logo = GetQRLogo(nFTData.Images.GetKeyTexturePair(TextureKeys.QR_LOGO));
            qrBorder.texture =
                QRBarcode.GenerateBarcode(
                    nFTData.URLPage, 
                    ZXing.BarcodeFormat.QR_CODE, 
                    (int)qrRect.width, 
                    (int)qrRect.height, 
                    nFTData.FrameData.QRForegroundColor, 
                    nFTData.FrameData.QRBackgroundColor,
                    logo
               );
        }

        URLCollection.text = nFTData.URLCollection;
        URLOpener.URL = nFTData.URLPage;

        // Info fields are optional per slot; a null Info gets only the label.
        nFTData.Attributes.ForEach((attr) =>
        {

            var UIAttribute = UIAttributes.GetKeyTextAttribute(attr.Key);
            if (UIAttribute != null)
            {
                UIAttribute.Label.text = attr.Label;
                if (UIAttribute.Info != null)
                {
                    UIAttribute.Info.text = attr.Info;
                }

            }
        });
    }

    private void UrlStreamDisplay(NFTData nftData, KeyRawImagePair uiImage)
    {
        if (nftData.MediaType == MediaTypes.WEBP)
        {
            var streamer = nftData.gameObject.GetComponent<WebPStreamer>();
            // In the non-async mode the image's Y scale is negated, flipping it vertically;
            // ClearPreviousFrameInfo restores it by making a negative Y positive again.
            if (!streamer.UseAsyncMethod)
            {
                var localScale = uiImage.RawImage.transform.localScale;
                uiImage.RawImage.transform.localScale = new Vector3(localScale.x, -localScale.y, localScale.z);
            }
            // ClearPreviousFrameInfo removes this handler before the next item is shown.
            showWebPFrame = (textureUpdate) => { uiImage.RawImage.texture = textureUpdate; };
            // The streamer and handler are kept so exactly this delegate can be removed later.
            webPStreamerShown = streamer;
            streamer.OnRenderer += showWebPFrame;
            return;
        }

        switch (nftData.MediaType)
        {
            case MediaTypes.MP4:
                //Already handled with Video Player prefab
                break;
            default:
                break;
        }
    }

    #endregion

    #region Helper
    /// <summary>
    /// Runs before every new item is shown to undo all state that ShowUI and UrlStreamDisplay set.
    /// </summary>
    private void ClearPreviousFrameInfo()
    {
        if (webPStreamerShown != null)
        {
            // The fields are not reset, so a repeated call removes a handler already gone, which
            // C# event removal treats as a no-op.
            webPStreamerShown.OnRenderer -= showWebPFrame;
        }
        // Calls CleanUp before Destroy so the component's own teardown runs first.
        if (GetComponent<DataArrayBasedMedia>())
        {
            GetComponent<DataArrayBasedMedia>().CleanUp();
            Destroy(GetComponent<DataArrayBasedMedia>());
        }
        URLCollection.text = defaultUrl;
        URLOpener.URL = defaultUrl;
        UIImages.ForEach((imgPair) =>
        {
            imgPair.RawImage.texture = null;
            var scaleSetToImage = imgPair.RawImage.transform.localScale;
            // Only the main image slot can have been flipped, so only its scale is checked.
            if (imgPair.Key == TextureKeys.IMAGE)
            {
                if (scaleSetToImage.y < 0)
                {
                    imgPair.RawImage.transform.localScale = new Vector3(scaleSetToImage.x, -scaleSetToImage.y, scaleSetToImage.z);
                }
            }
        });
        UIAttributes.ForEach((att) =>
        {
            att.Label.text = String.Empty;
            if (att.Info != null)
            {
                att.Info.text = String.Empty;
            }
        });
    }
    /// <summary>
    /// The frame's own QR logo is preferred; the inspector QRLogo is the fallback, also when the
    /// pair exists but holds no texture.
    /// </summary>
    private Texture2D GetQRLogo(KeyTexturePair qrLogoFromFrame)
    {
        if (qrLogoFromFrame != null && qrLogoFromFrame.Texture != null)
        {
            return qrLogoFromFrame.Texture;
        }

        return QRLogo;
    }

    public void SetCurrentNFT()
    {
        if (nftData.GetComponent<FrameDataGroup>() != null)
        {
            nftData.GetComponent<FrameDataGroup>().FrameGroup.CurrentIndex = nftData.GetComponent<FrameDataGroup>().index;
        }
    }

    public void NextNFT()
    {
        if (nftData.GetComponent<FrameDataGroup>() != null)
        {
            var frameGroup = nftData.GetComponent<FrameDataGroup>();

            // Wraps forward: with three frames, index 2 goes to 0.
            if (frameGroup.FrameGroup.CurrentIndex + 1 >= frameGroup.FrameGroup.Frames.Count)
            {
                frameGroup.FrameGroup.CurrentIndex = 0;
            }
            else
            {
                frameGroup.FrameGroup.CurrentIndex++;
            }

            ShowUI(frameGroup.FrameGroup.Frames[frameGroup.FrameGroup.CurrentIndex].NFTData);
        }
    }

    public void PrevNFT()
    {
        if (nftData.GetComponent<FrameDataGroup>() != null)
        {
            var frameGroup = nftData.GetComponent<FrameDataGroup>();

            // Wraps backward: with three frames, index 0 goes to 2.
            if (frameGroup.FrameGroup.CurrentIndex - 1 < 0)
            {
                frameGroup.FrameGroup.CurrentIndex = frameGroup.FrameGroup.Frames.Count - 1;
            }
            else
            {
                frameGroup.FrameGroup.CurrentIndex--;
            }

            ShowUI(frameGroup.FrameGroup.Frames[frameGroup.FrameGroup.CurrentIndex].NFTData);
        }
    }
    #endregion
}
