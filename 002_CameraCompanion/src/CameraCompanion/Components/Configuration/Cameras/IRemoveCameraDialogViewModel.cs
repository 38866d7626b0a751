using System.ComponentModel;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the remove camera dialog.
    /// </summary>
    public interface IRemoveCameraDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the message to display when removing a camera.
        /// </summary>
        string RemoveMessage { get; }

        /// <summary>
        /// Gets or sets the status of the stop recordings checkbox.
        /// </summary>
        bool IsStopRecordingsChecked { get; set; }

        /// <summary>
        /// Gets or sets the status of the remove recordings checkbox.
        /// </summary>
        bool IsRemoveRecordingsChecked { get; set; }

        /// <summary>
        /// Gets the status of the stop recordings option.
        /// </summary>
        bool IsStopRecordingsOptionAvailable { get; }

        /// <summary>
        /// Gets the status of the remove recordings option.
        /// </summary>
        bool IsRemoveRecordingsOptionAvailable { get; }
        
        /// <summary>
        /// Gets whether changing the stop recording option is allowed or not.
        /// </summary>
        bool IsStopRecordingsOptionEnabled { get; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        string Password { get; set; }
    }
}
