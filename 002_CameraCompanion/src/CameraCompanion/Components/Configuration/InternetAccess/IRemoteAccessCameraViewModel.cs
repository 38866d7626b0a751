using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using Services.Components.RemoteAccess.Acap;

namespace CameraCompanion.Components.Configuration.InternetAccess
{
    /// <summary>
    /// The model for a remote access camera.
    /// </summary>
    public interface IRemoteAccessCameraViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the status for this camera.
        /// </summary>
        AcapStatus Status { get; set; }

        /// <summary>
        /// Gets the status message of this camera.
        /// </summary>
        string StatusMessage { get; }

        /// <summary>
        /// Gets the name of this camera.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets or sets whether this model is enabled or not.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether this model should be configurable as remote access or not.
        /// </summary>
        bool IsConfigurable { get; set; }

        /// <summary>
        /// Gets whether this camera is set to remote access or not.
        /// </summary>
        bool IsRemote { get; }
        
        /// <summary>
        /// Gets the visibility of the checking progress bar.
        /// </summary>
        Visibility ProgressVisibility { get; }

        /// <summary>
        /// Gets a command to open a link to the remote access help webpage.
        /// </summary>
        ICommand ShowRemoteAccessHelpCommand { get; }

        /// <summary>
        /// Gets the serial number of this camera.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Checks this camera's remote access acap status asynchronously.
        /// </summary>
        /// <param name="ct">Token to check for cancellation.</param>
        /// <returns>A task describing the check status process.</returns>
        Task CheckStatusAsync(CancellationToken ct);

        /// <summary>
        /// Updates the status with the provided booleans and resets the <see cref="ProgressVisibility"/> to hidden. 
        /// </summary>
        /// <param name="ticked">Whether this camera is supposed to be set to remote access or not.</param>
        /// <param name="configurable">Whether this camera is supposed to be configurable as remote access or not.</param>
        /// <param name="status">Holds the status to show for the camera.</param>
        void UpdateStatus(bool ticked, bool configurable, AcapStatus status);
    }
}
