/*
 * Builds a QR code texture on start and shows it as this object's sprite. GenerateBarcode encodes
 * the string with high error correction and a margin of 2. It then recolours each pixel: pure
 * black becomes white and everything else green.
 */
using UnityEngine;
using ZXing; // zxing.unity.dll
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using ZXing.Common; // zxing.dll

public class NFTQRCode : MonoBehaviour
{
    void Start()
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        float spriteSizeInUnit = 0;
        Texture2D myQR = GenerateBarcode("www.google.com", (BarcodeFormat.QR_CODE), 100, 100);
        // spriteSizeInUnit is 0, so the pivot is (0, 0), the texture's bottom-left corner, at 100
        // pixels per unit.
        renderer.sprite = Sprite.Create(myQR, new Rect(0, 0, myQR.width, myQR.height), new Vector2(myQR.width / 2 * spriteSizeInUnit, myQR.height / 2 * spriteSizeInUnit), 100);
    }

    private Texture2D GenerateBarcode(string url, BarcodeFormat format, int width, int height)
    {
        var options = new EncodingOptions
        {
            Height = height,
            Width = width,
            Margin = 2,
            PureBarcode = false
        };
        options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
        var writer = new BarcodeWriter() { Format = BarcodeFormat.QR_CODE, Options = options };
        var encoded = writer.Write(url);

        //color change
        for (int i = 0; i < encoded.Length; i++)
        {
            Color32 newPixel = encoded[i];
            if (newPixel.r == 0 && newPixel.g == 0 && newPixel.b == 0)
            {
                newPixel = Color.white;
            }
            else
            {
                newPixel = Color.green;
            }
            encoded[i] = newPixel;
        }
        // SetPixels32 needs exactly width*height colours, 10000 for 100 by 100, matching the size
        // given to the writer.
        var texture = new Texture2D(width, height);

        texture.SetPixels32(encoded);
        texture.Apply();
        return texture;
    }
}
