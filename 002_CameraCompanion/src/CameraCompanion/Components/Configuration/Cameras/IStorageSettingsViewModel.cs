using System.ComponentModel;
using System.Windows;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix.Shares;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the storage part of cameras.
    /// </summary>
    public interface IStorageSettingsViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a command to open the storage dialog.
        /// </summary>
        global::Common.Commands.IAsyncCommand EditCommand { get; }

        /// <summary>
        /// Gets whether to display the storage.
        /// </summary>
        Visibility StorageVisibility { get; }

        /// <summary>
        /// Gets whether this view model is enabled.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets whether the storage is available or not.
        /// </summary>
        bool IsStorageAvailable { get; }

        /// <summary>
        /// Gets the status of the storage.
        /// </summary>
        string StorageStatusText { get; }

        /// <summary>
        /// Gets the network share path if any or an empty result otherwise.
        /// </summary>
        string NetworkSharePath { get; }

        /// <summary>
        /// Gets whether the network share should be visible or not.
        /// </summary>
        Visibility NetworkShareVisibility { get; }

        /// <summary>
        /// Gets the cleanup max age warning.
        /// </summary>
        int? CleanupMaxAgeDays { get; }

        /// <summary>
        /// Gets the cleanup max age warning visibility.
        /// </summary>
        Visibility CleanupMaxAgeDaysVisibility { get; }

        /// <summary>
        /// Gets whether an automatically configurable network share is selected or not.
        /// </summary>
        bool IsSelectedNasAutoConfigurable { get; }

        /// <summary>
        /// Gets whether the selected network share or internal SD card exists.
        /// </summary>
        bool ExistsStorage { get; }

        /// <summary>
        /// Updates the view model with the new storage information from the provided camera configuration.
        /// </summary>
        /// <param name="cameraConfiguration">Holds the camera configuration.</param>
        void Update(CameraConfiguration cameraConfiguration);

        /// <summary>
        /// A <see cref="NetworkShare"/> representing the currently selected network share, if selected.
        /// </summary>
        /// <returns>A <see cref="NetworkShare"/> or null if no network share is selected.</returns>
        NetworkShare GetNetworkShare();
    }
}
