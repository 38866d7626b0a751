/*
 * Contract for the manual network share entry page: the path typed in, its test status and text,
 * validation visibility, user-name focus and the resulting share info, plus a way to reset the
 * status.
 */
using CameraCompanion.Devices.Storage;
using System.Windows;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddManually
{
    public interface INetworkShareControlViewModel : INetworkShareWizardPage
    {
        string NetworkSharePath { get; set; }
        NetworkShareStatus ShareTestStatus { get; set; }

        bool IsUserNameFocused { get; set; }

        string ShareTestStatusText { get; }
        Visibility ValidationTextVisibility { get; }
        NetworkShareInfo NetworkShareInfo { get; }

        bool HasNetworkSharePath { get; }

        void ResetStatus();
    }
}
