using System.Threading.Tasks;
using Common.Help;
using Telvonex.Core.Threading;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Information
{
    /// <summary>
    /// The page that tells to make a user on the storage device for the cameras, at its administration page, before they
    /// are entered on the next page. Skipped when the storage device was configured automatically.
    /// </summary>
    public class NetworkShareInfoControlViewModel : NetworkShareWizardPage, INetworkShareInfoControlViewModel
    {
        public string AdminAddress
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public override HelpId HelpId
        {
            get { return HelpId.NetworkShareUserInfoControl; }
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            IsSkipped = configuration.IsAutomaticInstallation;
            AdminAddress = configuration.CurrentNetworkShareAdminPageAddress;
            return TaskBuilder.FromIsCompleted();
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
        }
    }
}
