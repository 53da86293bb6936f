namespace NFTStreaming
{
    /// <summary>
    /// Which image of an NFT a texture or UI slot holds.
    /// </summary>
    public enum TextureKeys
    {
        NFT_IMAGE,
        IMAGE,
        QR_BARCODE,
        QR_LOGO
    }
}
