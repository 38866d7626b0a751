/*
 * Backs the dialog that tells the user the client must be upgraded. It supplies the warning text
 * from resources and an async command that opens a fixed release page through the shell. It also
 * hides the help button and rejects help requests.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Common.DependencyInjection;
using Common.OS;
using CameraCompanion.Properties;

namespace CameraCompanion.LogIn.Private
{
    class ClientNeedUpgradeWarningViewModel : ExtendedDialogViewModelBase, IClientNeedUpgradeWarningViewModel
    {
        private const string ReleasePageUrl = "http://www.vendor.example/techsup/cam_servers/cam_companion_software/software.php";
        private readonly IShell shell;
        
        public ClientNeedUpgradeWarningViewModel(IShell shell)
        {
            this.shell = shell;
            // The command wraps the private async method, so the page is opened through the
            // injected shell.
            OpenReleasePage = new RelayCommandAsync(this.OpenAccReleasePageAsync);
        }

        public RelayCommandAsync OpenReleasePage { get; private set; }

        public string WarningText
        {
            get { return Resources.LogInWarningDialogClientNeedUpgradeText; }
        }

        /// <summary>
        /// Collapsed keeps the help button out of the dialog, so ShowHelp should not be reachable.
        /// </summary>
        public override Visibility HelpVisibility
        {
            get {
                return Visibility.Collapsed;
            }
        }

        protected override void ShowHelp()
        {
            // If help is requested anyway, this fails loudly rather than doing nothing.
            throw new NotSupportedException();
        }
        
        private async Task OpenAccReleasePageAsync()
        {
            try
            {
                // Only Win32Exception is caught and logged as a warning, so a failed launch leaves
                // the dialog open. Any other exception type propagates out of the command.
                await this.shell.StartAsync(ReleasePageUrl);
            }
            catch (Win32Exception ex)
            {
                Log.Warn("Failed to open path: {0}", ex);
            }
        }
    }
}
