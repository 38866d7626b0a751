namespace CameraCompanion.SetupWizard.Finish
{
    using Telvonex.Web.Net;

    /// <summary>
    /// <see cref="FirmwareProgress"/> class encapsulates necessary signals
    /// to determine firmware download progress. For example. it can be used
    /// with <see cref="Telvonex.Vapix.Upgrade.Firmware"/>.
    /// </summary>
    internal class FirmwareProgress
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FirmwareProgress"/> class.
        /// </summary>
        /// <param name="model">Device model.</param>
        public FirmwareProgress(string model)
        {
            // The model is stored as given, with no null check, and cannot change afterwards.
            // DownloadInfo stays null until a caller assigns it.
            this.Model = model;
        }

        /// <summary>
        /// Gets the model of the recording device.
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        /// Gets or sets a value that conveys firmware download progress.
        /// </summary>
        public DownloadTaskProgress DownloadInfo { get; set; }
    }
}
