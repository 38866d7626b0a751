using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.GeneralSettings
{
    /// <summary>
    /// The model for the general settings dialog.
    /// </summary>
    public interface IGeneralSettingsDialogViewModel : IExtendedDialogViewModelBase
    {
        /// <summary>
        /// Gets a command to navigate to the camera page.
        /// </summary>
        ICommand DisplayCameraPageCommand { get; }

        /// <summary>
        /// Gets or sets the original name of the camera.
        /// Remember to trim whitespaces.
        /// </summary>
        string Name { get; set; }


        /// <summary>
        /// Gets whether the camera has a name or not.
        /// </summary>
        bool HasName { get; }

        /// <summary>
        /// Gets the serial number of the camera.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Gets the original camera address.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Gets the original camera port.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Gets the display address of the camera.
        /// </summary>
        string DisplayAddress { get; }

        /// <summary>
        /// Gets whether this camera is considered a local camera.
        /// </summary>
        bool IsLocalAddress { get; }

        /// <summary>
        /// Gets the firmware version of the camera.
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Gets the model name of the camera.
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Gets the camera video port.
        /// </summary>
        int VideoPort { get; }

        /// <summary>
        /// Gets the visibility of the video port line.
        /// </summary>
        Visibility VideoPortVisibility { get; }
    }
}
