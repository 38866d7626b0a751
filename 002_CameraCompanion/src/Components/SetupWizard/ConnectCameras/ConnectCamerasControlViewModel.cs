/*
 * Backs a wizard page that has no settings of its own, so both configuration-result hooks do
 * nothing. Its one command opens the product web address through the shell. If that start fails
 * with a Win32Exception, the failure is logged as a warning and not passed on, so the page stays
 * usable.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Common.Help;
using Common.OS;
using CameraCompanion.Settings;

namespace CameraCompanion.Components.SetupWizard.ConnectCameras
{
    /// <summary>
    /// The page that asks to connect the cameras to the network before they are searched for; it links to the maker's page.
    /// </summary>
    internal class ConnectCamerasControlViewModel : WizardPageViewModelBase, IConnectCamerasControlViewModel
    {
        private readonly IShell shell;

        public ConnectCamerasControlViewModel(IShell shell)
        {
            this.shell = shell;
            // RelayCommandAsync wraps the async opener so the view can bind to it as an ordinary
            // command.
            OpenTelvonexPageCommand = new RelayCommandAsync(OpenTelvonexPageAsync);
        }

        public ICommand OpenTelvonexPageCommand { get; private set; }

        public override HelpId HelpId
        {
            get { return HelpId.ConnectCamerasPage; }
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        private async Task OpenTelvonexPageAsync()
        {
            try
            {
                await shell.StartAsync(ProductConstants.TelvonexUrl, "", ProcessWindowStyle.Normal);
            }
            catch (Win32Exception ex)
            {
                Log.Warn("Failed to open path: {0}", ex);
            }
        }
    }
}
