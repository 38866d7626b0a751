using Telvonex.UI.Controls.Browse;

namespace CameraCompanion.Components.Configuration.Customize
{
    /// <summary>
    /// The model for the customize control.
    /// </summary>
    public interface ICustomizeControlViewModel : IConfigurationItem
    {
        /// <summary>
        /// Gets or sets whether to either show or hide the Digital Signature options in the recordings list.
        /// </summary>
        bool ShowDigitalSignatureOptions { get; set; }

        /// <summary>
        /// Gets an instance implementing <see cref="IFolderBrowserControlViewModel"/> to be used for the SnapshotDirectoryViewModel.
        /// </summary>
        IFolderBrowserControlViewModel SnapshotDirectoryViewModel { get; }

        /// <summary>
        /// Gets an instance implementing <see cref="IFolderBrowserControlViewModel"/> to be used for the RecordingsDirectoryViewModel.
        /// </summary>
        IFolderBrowserControlViewModel RecordingsDirectoryViewModel { get; }

        /// <summary>
        /// Gets a message describing the jump time.
        /// </summary>
        string PlaybackJumpMessage { get; }

        /// <summary>
        /// Gets a message describing the sequence speed.
        /// </summary>
        string SequenceSpeedMessage { get; }

        /// <summary>
        /// Gets the displayed title for this view model.
        /// </summary>
        string Title { get; }
    }
}
