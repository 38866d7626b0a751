using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the camera settings control.
    /// </summary>
    public interface ICameraSettingsControlViewModel : IConfigurationItem, IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets all the known cameras.
        /// </summary>
        ObservableCollection<ICameraConfigurationViewModel> Cameras { get; }

        /// <summary>
        /// Gets the selected camera.
        /// </summary>
        ICameraConfigurationViewModel SelectedCamera { get; }

        /// <summary>
        /// Gets a command to rotate a camera counterclockwise.
        /// </summary>
        ICommand RotateCameraCounterclockwiseCommand { get; }

        /// <summary>
        /// Gets a command to rotate a camera clockwise.
        /// </summary>
        ICommand RotateCameraClockwiseCommand { get; }

        /// <summary>
        /// Gets the displayed title for this view model.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Adds and configures the cameras and then adds them to the <see cref="Cameras"/>.
        /// </summary>
        /// <param name="camerasToAdd">Holds the cameras to add.</param>
        /// <param name="isAtLogIn">Determines whether we are adding cameras at log in or not. Default set to false.</param>
        void AddCameras(IEnumerable<Camera> camerasToAdd, bool isAtLogIn = false);

        /// <summary>
        /// Removes the cameras and then removes them from the <see cref="Cameras"/>.
        /// </summary>
        /// <param name="camerasToRemove">Holds the cameras to remove.</param>
        void RemoveCameras(IEnumerable<Camera> camerasToRemove);

        /// <summary>
        /// Updates the cameras.
        /// </summary>
        /// <param name="cameras">Holds the new configurations for the cameras.</param>
        void UpdateCameras(IEnumerable<Camera> cameras);

        /// <summary>
        /// Reorder the cameras to match the provided list of cameras.
        /// </summary>
        /// <param name="cameras">Holds the order that the cameras should follow.</param>
        void ReorderCameras(IEnumerable<Camera> cameras);
    }
}
