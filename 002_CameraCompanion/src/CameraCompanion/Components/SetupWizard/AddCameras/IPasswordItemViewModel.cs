using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.Core;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for ViewModel that represents an item in password dialog.
    /// </summary>
    public interface IPasswordItemViewModel : IItemViewModel
    {
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        CameraItemStatus Status { get; }

        /// <summary>
        /// Gets the status message.
        /// </summary>
        string StatusMessage { get; }

        /// <summary>
        /// Gets the validate credentials command.
        /// </summary>
        /// <value>
        /// The validate credentials command.
        /// </value>
        RelayCommandAsync ValidateCredentialsCommand { get; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        ICommand CancelCommand { get; }

        /// <summary>
        /// Refreshes the suggested credentials.
        /// </summary>
        /// <param name="password">The password.</param>
        Task RefreshSuggestedCredentialsAsync(string password);
    }
}
