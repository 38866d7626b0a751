namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// The quality of the stream profile a video is streamed with: the high and low quality profiles of the camera, and
    /// the lower ones the older thumbnails and remote cameras ask for.
    /// </summary>
    public enum StreamProfileQuality
    {
        High,
        Low,
        /// <summary>
        /// Lowest and Sd are the lower profiles asked for by older thumbnails and remote cameras.
        /// </summary>
        Lowest,
        Sd
    }
}
