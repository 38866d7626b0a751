/*
 * Per-camera contract for entering share credentials. It holds an editable user name and password,
 * the share in use, the camera's serial, address, port and video source, a snapshot, and a test
 * status with a warning icon.
 */
using Telvonex.UI.Mvvm;
using CameraCompanion.Devices.Storage;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddUsers
{
    public interface IStorageCameraControlViewModel
    {
        /// <summary>
        /// This is an async relay command, unlike the plain ICommand members beside it.
        /// </summary>
        RelayCommandAsync SetUserCommand { get; }

        ICommand CancelCommand { get; }
        ICommand RemoveUserCommand { get; }

        string CameraName { get; }
        string UserName { get; set; }
        string Password { get; set; }

        bool IsUserNameFocused { get; set; }

        NetworkShareInfo ShareDeviceInfo { get; set; }
        System.Windows.Media.ImageSource Snapshot { get; }

        string SerialNumber { get; }
        string Address { get; }
        int Port { get; }
        int VideoSourceIndex { get; }

        NetworkShareStatus ShareTestStatus { get; set; }

        Visibility WarningIconVisibility { get; }

        /// <summary>
        /// This is a separate method from RemoveUserCommand, so code can clear the fields without
        /// running the command.
        /// </summary>
        void ClearCredentials();

        Task TestNetworkShareAsync(NetworkShareInfo shareInfo);

        Task FetchSnapshotAsync();
    }
}
