using System.ComponentModel;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the status of a camera.
    /// </summary>
    public interface IStatusViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the current status of the camera.
        /// </summary>
        ConfigurationStatus Status { get; }
        /// <summary>
        /// Gets a description of the current camera status.
        /// </summary>
        string CameraStatusText { get; }

        /// <summary>
        /// Gets whether there is an error with this camera.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Gets a command to open the storage dialog.
        /// </summary>
        ICommand OpenStorageDialogCommand { get; }

        /// <summary>
        /// Gets a command to repair a configuration error.
        /// </summary>
        ICommand RepairConfigurationErrorCommand { get; }
        
        /// <summary>
        /// Gets whether there is an error with the storage.
        /// </summary>
        bool HasStorageError { get; }
        
        /// <summary>
        /// Updates the view model with the information from the provided configuration.
        /// </summary>
        /// <param name="cameraConfiguration">Holds the camera configuration.</param>
        void Update(CameraConfiguration cameraConfiguration);
    }
}
