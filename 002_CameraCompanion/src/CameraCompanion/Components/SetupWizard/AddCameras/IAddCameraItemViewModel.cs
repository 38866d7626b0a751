using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for the view model used for navigating through the camera discovery process
    /// </summary>
    public interface IAddCameraItemViewModel : IItemViewModel
    {
        /// <summary>
        /// Gets the status message.
        /// </summary>
        /// <value>
        /// The status message.
        /// </value>
        string StatusMessage { get; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        CameraItemStatus Status { get; set; }

        /// <summary>
        /// Gets the add command.
        /// </summary>
        /// <value>
        /// The add command.
        /// </value>
        RelayCommandAsync AddCameraCommand { get; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        ICommand CancelCommand { get; }

        /// <summary>
        /// Gets the clear address command used to clear text in address text box.
        /// </summary>
        ICommand ClearAddressCommand { get; }

        /// <summary>
        /// The filtered list containing the discovered cameras from other sites, sorted and filtered by username, password and name.
        /// </summary>
        ConcurrentObservableCollection<IInternetCameraViewModel> FilteredInternetCameras { get; }

        /// <summary>
        /// Gets or sets the search string.<br />
        /// Filters displayed cameras based on this search string.
        /// </summary>
        string SearchString { get; set; }

        /// <summary>
        /// Indicates whether the popup is open in UI
        /// </summary>
        bool IsPopupOpen { get; set; }

        /// <summary>
        /// Gets or sets the height of the popup.
        /// </summary>
        /// <value>
        /// The height of the popup.
        /// </value>
        double PopupHeight { get; set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets the tool tip.
        /// </summary>
        string ToolTip { get; }

        /// <summary>
        /// Gets the text that is shown when connecting to multiple cameras.
        /// </summary>
        string CameraSelectionText { get; }

        /// <summary>
        /// Gets a value indicating whether no camera in drop down is selected.
        /// </summary>
        /// <value>
        /// An empty set of cameras.
        /// </value>
        bool IsAnyCameraSelected { get; }

        /// <summary>
        /// Gets the up command used to move camera items in drop down up when users presses up arrow key.
        /// </summary>
        ICommand UpCommand { get; }

        /// <summary>
        /// Gets the check uncheck command used to check or uncheck camera when users presses space or enter pad key.
        /// </summary>
        ICommand CheckUncheckCommand { get; }

        /// <summary>
        /// Gets the down arrow command used to move camera items in drop down down when users presses down arrow key.
        /// </summary>
        ICommand DownArrowCommand { get; }

        /// <summary>
        /// Gets or sets the selected camera.
        /// </summary>
        /// <value>
        /// The selected camera, or null if no camera is selected.
        /// </value>
        IInternetCameraViewModel SelectedCamera { get; set; }

        /// <summary>
        /// Refreshes the suggested credentials and try to connect to all cameras.
        /// <para>
        /// This is called after Add Camera page has been navigated to.
        /// </para>
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns>True password is different, false otherwise.</returns>
        bool RefreshSuggestedCredentials(string password);

        /// <summary>
        /// Updates the discovered camera.
        /// </summary>
        /// <param name="camera">The camera.</param>
        void UpdateDiscoveredCamera(IItemViewModel camera);

        /// <summary>
        /// Replaces the discovered cameras.
        /// </summary>
        /// <param name="cameras">The cameras.</param>
        void ReplaceDiscoveredCameras(ICameraCollection cameras);
    }
}
