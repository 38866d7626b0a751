namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Enumeration of camera item statuses.
    /// </summary>
    /// <example>
    /// CameraItemStatus.Ok, CameraItemStatus.Working, CameraItemStatus.Error, ...
    /// </example>
    /// <remarks>
    /// Many of the statuses describes the status as a result after applying DiscoveredCamera
    /// to services DeviceConnectionInfo and ActionsService. Many status descriptive strings
    /// are located in the discovery service resources.
    /// </remarks>
    public enum CameraItemStatus
    {
        /// <summary>
        /// Indicates all potential problems are resolved and camera was added.
        /// </summary>
        Ok,

        /// <summary>
        /// Indicates the configuration and adding of camera is in progress.
        /// </summary>
        Working,

        /// <summary>
        /// Indicates there is a problem either when adding camera or retrieving snapshot.
        /// </summary>
        Error,

        /// <summary>
        /// Indicates there it was not possible to retrieve camera live stream.
        /// </summary>
        SnapshotNotLoaded,

        /// <summary>
        /// Indicates that camera login was not successful.
        /// </summary>
        InvalidCredentials,

        /// <summary>
        /// Indicates that discovered camera is already added, or it is one of the added cameras.
        /// </summary>
        AlreadyAvailable,

        /// <summary>
        /// Indicates that adding camera or waiting for user password input has been canceled.
        /// </summary>
        Canceling,

        /// <summary>
        /// Indicates that adding camera has been canceled.
        /// </summary>
        Canceled,

        /// <summary>
        /// Indicates the device is not supported.
        /// </summary>
        NotSupported,

        /// <summary>
        /// Indicates the device has a brand (signed/valid) firmware.
        /// </summary>
        InvalidFirmware,

        /// <summary>
        /// Indicates the device has no local storage (SD card).
        /// </summary>
        NoLocalStorage
    }
}
