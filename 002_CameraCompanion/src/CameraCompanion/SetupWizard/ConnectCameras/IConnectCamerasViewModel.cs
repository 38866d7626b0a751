/*
 * View model of the connect-cameras wizard page, with help and change notification, adding one
 * command that opens the vendor page.
 */
namespace CameraCompanion.SetupWizard.ConnectCameras
{
    using System.ComponentModel;
    using System.Windows.Input;

    using Telvonex.UI.Mvvm;

    using Common.Help;

    internal interface IConnectCamerasControlViewModel : IWizardPage, IViewModelBase, INotifyPropertyChanged, IHelpSource
    {
        ICommand OpenTelvonexPageCommand { get; }
    }
}
