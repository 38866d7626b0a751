namespace CameraCompanion.SetupWizard.Finish
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Properties;
    using CameraCompanion.SetupWizard.InstallCameras;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core;

    /// <summary>
    /// ProgressStep control for displaying Setup wizard Finish window progress bars
    /// </summary>
    internal class ProgressStep : ViewModelBase, IProgressStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressStep"/> class.
        /// </summary>
        /// <param name="parameters">progress specific parameters</param>
        public ProgressStep(ProgressStepParameters parameters)
        {
            this.SkipDownloadCommand = parameters.SkipDownloadCommand;
            this.ProgressText = parameters.ProgressText;
            // Every step starts as NotStarted whatever the parameters hold. Status goes through
            // the base Get/Set, so bound views see later changes.
            this.Status = ProgressStepStatus.NotStarted;
            // Taken from the parameters' Id and fixed after construction. It is the key that
            // matches this step to the model's progress.
            this.InstallationStatus = parameters.Id;
        }

        /// <summary>
        /// Gets the command to handle skipipng of firmware download when pressed
        /// </summary>
        public ICommand SkipDownloadCommand { get; private set; }

        /// <summary>
        /// Gets the text to be displayed for progress
        /// </summary>
        public string ProgressText { get; private set; }

        /// <summary>
        /// Gets or sets the Status of the progress
        /// </summary>
        public ProgressStepStatus Status
        {
            get { return base.Get<ProgressStepStatus>(); }
            set { base.Set(value); }
        }

        /// <summary>
        /// Gets or sets the InstallationStatus of the progress. This is used to map progresses between ViewModel, Model in logical way.
        /// </summary>
        public InstallationStatus InstallationStatus { get; private set; }

        /// <summary>
        /// Gets or sets the overall MegaBytes to be downloaded.
        /// </summary>
        /// <value>
        /// The megabytes to be downloaded.
        /// </value>
        public double TotalMegabytes
        {
            get { return base.Get<double>(); }
            set
            {
                base.Set(value);
                // All properties are notified, not just this one, so the computed
                // FirmwareDownloadVisibility (which has no setter) is re-read when either megabyte
                // value changes.
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets the firmware download visibility indicator, when neither set to be downloaded
        /// or when already downloaded we hide the firmware component instead 
        /// of showing it filled with either true or false values.
        /// </summary>
        /// <value>
        /// The firmware download visibility.
        /// </value>
        public Visibility FirmwareDownloadVisibility
        {
            get
            {
                // The section shows as soon as either value is positive. For example, Total 0 and
                // Downloaded 12.5 still shows it. Both at their default of 0 collapses it.
                if (this.TotalMegabytes > 0 || this.DownloadedMegabytes > 0)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the MegaBytes that are already downloaded.
        /// </summary>
        /// <value>
        /// The megabytes to be downloaded.
        /// </value>
        public double DownloadedMegabytes
        {
            get { return base.Get<double>(); }
            set 
            { 
                base.Set(value);
                // Same reason as TotalMegabytes: the visibility depends on this value too.
                this.NotifyAllPropertiesChanged();
            }
        }
    }
}
