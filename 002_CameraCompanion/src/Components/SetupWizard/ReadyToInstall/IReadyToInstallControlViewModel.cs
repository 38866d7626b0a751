/*
 * Summary page contract shown before installation. It holds the site name and password protection
 * text, visibility switches for the site, camera, storage and no-camera texts, and a table of
 * cameras with an optional warning column.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.ReadyToInstall
{
    public interface IReadyToInstallControlViewModel : IWizardPage
    {
        string SiteName { get; }

        Visibility SiteTextVisibility { get; }
        Visibility CameraTextVisibility { get; }
        Visibility StorageTextVisibility { get; }
        Visibility NoCamerasTextVisibility { get; }

        string PasswordProtectionText { get; }

        bool IsWarningColumnVisible { get; }

        ObservableCollection<CameraViewModel> CameraTableCameras { get; }

        ICommand ReadMoreCommand { get; set; }
    }
}
