/*
 * View model of the ready-to-install wizard page. It holds the site name and Visibility values
 * that choose which summary texts show. It also gives the password protection text, whether the
 * warning column is visible, an observable camera table and a settable read-more command.
 */
namespace CameraCompanion.SetupWizard.ReadyToInstall
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.UI.Mvvm;

    using Common.Help;

    internal interface IReadyToInstallControlViewModel : IWizardPage, IViewModelBase, INotifyPropertyChanged, IHelpSource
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
