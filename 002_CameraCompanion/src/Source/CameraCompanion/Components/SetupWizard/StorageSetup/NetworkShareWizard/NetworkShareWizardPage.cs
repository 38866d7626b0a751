/*
 * Abstract base for network share wizard pages, with defaults that subclasses may override.
 * Navigation is allowed in both directions, Cancel does nothing, and moving to the next page
 * succeeds at once. Subclasses must supply a help id and two methods: one loads settings from a
 * shared NetworkShareWizardConfiguration, and the other writes results back into it.
 */
using System.Threading.Tasks;
using Common.Help;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard
{
    public abstract class NetworkShareWizardPage : ViewModelBase, INetworkShareWizardPage
    {
        public abstract HelpId HelpId { get; }

        public virtual bool CanNavigateToNext
        {
            get { return true; }
            // Any call to this base setter throws NotSupportedException, so only an override can
            // accept a value.
            protected set { throw new System.NotSupportedException(); }
        }

        public virtual bool IsSkipped { get; set; }
        
        public virtual bool CanNavigateToPrevious
        {
            get { return true; }
            protected set { throw new System.NotSupportedException(); }
        }

        public virtual void Cancel()
        {
        }

        public abstract Task ApplyConfigurationResultAsync(
            NetworkShareWizardConfiguration configuration,
            bool navigatesToPrevious = false);

        public abstract void AppendConfigurationResult(NetworkShareWizardConfiguration configuration);

        public virtual async Task<bool> OnNavigatingToNextAsync()
        {
            return await TaskEx.FromResult(true);
        }
    }
}
