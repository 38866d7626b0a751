namespace CameraCompanion.Recordings
{
    /// <summary>
    /// Values are explicit. None is 0, so a default value means no request yet rather than a
    /// failure. Ok is the only success value.
    /// </summary>
    public enum SearchResultType
    {
        /// <summary>
        /// No request sent/awaited yet.
        /// </summary>
        None = 0, 

        /// <summary>
        /// Good response from device
        /// </summary>
        Ok = 1, 

        /// <summary>
        /// Device not reachable
        /// </summary>
        NoContact = 2, 

        /// <summary>
        /// Invalid credentials
        /// </summary>
        InvalidCredentials = 3, 

        /// <summary>
        /// Invalid or unexpected response from device or error in data.
        /// </summary>
        VapixError = 4,

        /// <summary>
        /// Request was cancelled.
        /// </summary>
        Canceled = 5,

        /// <summary>
        /// The functionality is not supported on the specified camera.
        /// </summary>
        Incapable = 6
    }
}
