namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// How a stream request treats audio: required, dropped, or included only when available.
    /// </summary>
    public enum AudioRequest
    {
        /// <summary>
        /// Audio media streams are required.
        /// </summary>
        AudioRequired,

        /// <summary>
        /// Audio media streams are discarded.
        /// </summary>
        NoAudio,

        /// <summary>
        /// Audio media streams should be included if audio is available.
        /// </summary>
        Unessential
    }
}
