/*
 * Wizard page contract whose only addition is a command that opens a page.
 */
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.ConnectCameras
{
    public interface IConnectCamerasControlViewModel : IWizardPage
    {
        ICommand OpenTelvonexPageCommand { get; }
    }
}
