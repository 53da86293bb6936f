namespace NFTStreaming
{
    /// <summary>
    /// Media kinds of an NFT. SetMediaTypeFromUrl matches the lowercased names as file extensions,
    /// in this order.
    /// </summary>
    public enum MediaTypes
    {
        UNKNOWN,
        TEXTURE,
        IMAGE,
        GIF,
        WEBP,
        MP3,
        WAV,
        OGG,
        MP4,
        WEBM,
        M4V,
        VP8
    }
}
