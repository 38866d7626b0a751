/*
 * Contract that each network share wizard page implements. It provides navigation and skip flags,
 * an async hook before moving forward that returns a bool, two methods taking the shared
 * configuration object (one async with a backward-navigation flag), and Cancel.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard
{
    public interface INetworkShareWizardPage : Telvonex.UI.Mvvm.IViewModelBase, global::Common.Help.IHelpSource
    {
        bool CanNavigateToPrevious { get; }

        bool CanNavigateToNext { get; }

        bool IsSkipped { get; }

        Task<bool> OnNavigatingToNextAsync();

        Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false);

        void AppendConfigurationResult(NetworkShareWizardConfiguration configuration);

        void Cancel();
    }
}
