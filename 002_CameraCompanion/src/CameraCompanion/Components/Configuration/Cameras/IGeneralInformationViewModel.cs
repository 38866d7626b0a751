using System.Windows;
using System.Windows.Input;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the general information about the camera.
    /// </summary>
    public interface IGeneralInformationViewModel
    {
        /// <summary>
        /// Gets or sets the name of the camera.
        /// </summary>
        string CameraName { get; set; }

        /// <summary>
        /// Gets the display address.
        /// </summary>
        string DisplayAddress { get; }

        /// <summary>
        /// Gets whether to use a local address.
        /// </summary>
        bool IsLocalAddress { get; }

        /// <summary>
        /// Gets the model name of the camera.
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Gets the video port.
        /// </summary>
        int VideoPort { get; }

        /// <summary>
        /// Gets the visibility of the video port section.
        /// </summary>
        Visibility VideoPortVisibility { get; }

        /// <summary>
        /// Gets the visibility of the control buttons.
        /// </summary>
        Visibility ControlVisibility { get; }

        /// <summary>
        /// Gets whether the control buttons are enabled or not.
        /// </summary>
        bool IsControlEnabled { get; }

        /// <summary>
        /// Gets a command to display the general settings.
        /// </summary>
        ICommand EditCommand { get; }

        /// <summary>
        /// Gets a command to change the name of the camera.
        /// </summary>
        ICommand ChangeNameCommand { get; }

        /// <summary>
        /// Gets a command to display the camera page.
        /// </summary>
        ICommand DisplayCameraPageCommand { get; }

        /// <summary>
        /// Updates the view model with the information from the camera.
        /// </summary>
        /// <param name="cameraConfiguration">Holds the new general information for the camera.</param>
        void Update(CameraConfiguration cameraConfiguration);
    }
}
