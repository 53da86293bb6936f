/*
 * Builds a QR code texture for a string. ZXing renders the code as a pixel array, and each pixel
 * is recoloured to a foreground or background colour and written into a new Texture2D. When a logo
 * texture is given, its pixels are copied over the centre of the code.
 */
namespace NFTStreaming
{
    using ZXing;
    using ZXing.Common;
    using UnityEngine;
    public class QRBarcode
    {
        public static Texture2D GenerateBarcode(string url, BarcodeFormat format, int width, int height, Color foregroundColor, Color backgoundColor ,Texture2D QRLogo)
        {

            // Margin 0 leaves no quiet zone, so the modules fill the whole width and height.
            EncodingOptions options = new EncodingOptions
            {
                Height = height,
                Width = width,
                Margin = 0,
                PureBarcode = false
            };
            // Level H is the highest QR error-correction level, which lets the code still scan
            // with part of it covered, as the centred logo later does.
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);

            BarcodeWriter writer = new()
            {
                Format = BarcodeFormat.QR_CODE,
                Options = options,
            };
            Color32[] pixels = writer.Write(url);
            // Only pure black (0,0,0) counts as a module; every other pixel, whatever its alpha,
            // becomes the background colour.
            for (int i = 0; i < pixels.Length; i++)
            {
                // Fill all pixels with white on QR background & black on QR image.
                // The @foregroundColor will be used to color the png's pixels.
                Color32 pixel = pixels[i];
                if (pixel.r == 0 && pixel.g == 0 && pixel.b == 0) // If black pixel.
                {
                    // Make it @foreground (QR color) or you can keep it black coloring.
                    pixel = foregroundColor;
                }
                else
                {
                    pixel = backgoundColor;// Make it @background color.
                }
                pixels[i] = pixel;
            }
            Texture2D texture = new Texture2D(width, height);
            texture.SetPixels32(pixels);
            // This first Apply uploads the recoloured code; the logo pass needs a second Apply at
            // the end.
            texture.Apply(); // add the logo
            if(QRLogo!= null)
            {
                // The logo is centred by halving the leftover space: a 64-pixel logo on a
                // 256-pixel code starts at (256-64)/2 = 96.
                int startY = (texture.height - QRLogo.height)/2;
                int startX = (texture.width - QRLogo.width)/2;
                int tempWidth = QRLogo.width;
                int tempHeight = QRLogo.height;
                // Both loops decrement before use, so they visit columns and rows from width-1
                // down to 0. The bounds check drops pixels past the right or top edge, and alpha
                // is forced to 1 so logo transparency shows as solid colour.
                while(tempWidth >0)
                {
                    tempWidth--;
                    tempHeight = QRLogo.height;
                    while (tempHeight > 0)
                    {
                        tempHeight--;
                        if ((tempWidth + startX < texture.width)&&(tempHeight + startY < texture.height))
                        {
                            Color clr = QRLogo.GetPixel(tempWidth, tempHeight);
                            texture.SetPixel(tempWidth + startX, tempHeight + startY, new Color(clr.r, clr.g, clr.b, 1));
                        }
                    }
                }
                
                texture.Apply();

            }
            return texture;
        }
    }
}
