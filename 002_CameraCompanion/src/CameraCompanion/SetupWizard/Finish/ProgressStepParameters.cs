namespace CameraCompanion.SetupWizard.Finish
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.SetupWizard.InstallCameras;

    /// <summary>
    /// Container class for storing information about progress step
    /// </summary>
    internal class ProgressStepParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressStepParameters" /> class.
        /// </summary>
        /// <param name="progressText">The progress text.</param>
        /// <param name="id">The installation status identification.</param>
        /// <param name="skipDownloadCommand">The skip download command.</param>
        public ProgressStepParameters(string progressText, InstallationStatus id, RelayCommand skipDownloadCommand)
        {
            // The command is typed as RelayCommand here, but ProgressStep exposes it only as
            // ICommand. None of the values are checked for null. ProgressStep reads them once in
            // its constructor.
            this.SkipDownloadCommand = skipDownloadCommand;
            this.ProgressText = progressText;
            this.Id = id;
        }

        /// <summary>
        /// Gets the text to be displayed on the ProgressControl
        /// </summary>
        public string ProgressText { get; private set; }

        /// <summary>
        /// Gets the Identification of the InstallationStatus
        /// </summary>
        public InstallationStatus Id { get; private set; }

        /// <summary>
        /// Gets or sets the SkipDownloadCommand to be bound on UI.
        /// </summary>
        public RelayCommand SkipDownloadCommand { get; private set; }
    }
}
