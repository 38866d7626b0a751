using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.Storage
{
    /// <summary>
    /// The model used for the storage dialog.
    /// </summary>
    public interface IStorageDialogViewModel : IExtendedDialogViewModelBase
    {
        /// <summary>
        /// Gets or sets the current number of days to store recordings.
        /// </summary>
        int NumberOfDaysToStore { get; set; }

        /// <summary>
        /// Gets the maximum number of days to store recordings allowed.
        /// </summary>
        int MaxNumberOfDaysAllowed { get; }

        /// <summary>
        /// Gets the minimum number of days to store recordings allowed.
        /// </summary>
        int MinNumberOfDaysAllowed { get; }

        /// <summary>
        /// The selected network share.
        /// </summary>
        StorageLocation NetworkShare { get; set; }

        /// <summary>
        /// The Memory Card.
        /// </summary>
        StorageLocation SDCard { get; set; }

        /// <summary>
        /// Gets whether the camera has any network shares configured.
        /// </summary>
        bool HasNetworkShares { get; }

        /// <summary>
        /// Gets whether the camera has SD card capabilities.
        /// </summary>
        bool HasSDCardCapability { get; }

        /// <summary>
        /// Gets or sets whether the network share is selected.
        /// </summary>
        bool IsNetworkShareSelected { get; set; }

        /// <summary>
        /// Gets or sets whether the SD card is selected.
        /// </summary>
        bool IsSDCardSelected { get; set; }

        /// <summary>
        /// Gets a command to configure the network share.
        /// </summary>
        ICommand ConnectNetworkShareCommand { get; }

        /// <summary>
        /// Gets a command to open network share help in web browser.
        /// </summary>
        ICommand TroubleshootingCommand { get; }

        /// <summary>
        /// Gets whether the OK button is enabled or not.
        /// </summary>
        bool IsOkEnabled { get; }

        /// <summary>
        /// Gets status text for selected SD card.
        /// </summary>
        string SelectedSDCardStatusText { get; }

        /// <summary>
        /// Gets status text for selected network share.
        /// </summary>
        string SelectedNetworkShareStatusText { get; }

        /// <summary>
        /// Gets the visibility for the No network share available text.
        /// </summary>
        Visibility NoNetworkShareVisibility { get; }

        /// <summary>
        /// Gets the message in the I need recordings older than x days label.
        /// </summary>
        string KeepRecordingsMessage { get; }

    }
}
