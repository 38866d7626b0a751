using System;
using System.Threading.Tasks;
using Telvonex.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private
{
    /// <summary>
    /// Base for wizard pages. By default a page allows moving both ways, is not skipped, does
    /// nothing on Cancel and approves leaving.
    /// </summary>
    internal abstract class NetworkShareWizardPage : ViewModelBase, INetworkShareWizardPage
    {
        /// <summary>Gets the help identifier.</summary>
        public abstract HelpId HelpId { get; }

        /// <summary>Applies the configuration result asynchronous.</summary>
        /// <param name="configuration">The configuration.</param>
        public abstract Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false);

        /// <summary>Appends the configuration result.</summary>
        /// <param name="configuration">The configuration.</param>
        public abstract void AppendConfigurationResult(NetworkShareWizardConfiguration configuration);

        /// <summary>Gets a value indicating whether this page can navigate to next page.</summary>
        public virtual bool CanNavigateToNext
        {
            get { return true; }
            // A derived page that needs a settable value must override the property. Calling this
            // base setter throws NotSupportedException.
            protected set { throw new NotSupportedException(); }
        }

        /// <summary>Gets or sets a value indicating whether this instance is skipped.</summary>
        public virtual bool IsSkipped { get; set; }

        /// <summary>Gets a value indicating whether this page can navigate to previous page.</summary>
        public virtual bool CanNavigateToPrevious
        {
            get { return true; }
            // As with CanNavigateToNext, only an override may store a value. This base setter
            // always throws.
            protected set { throw new NotSupportedException(); }
        }

        /// <summary>Cancels this instance.</summary>
        public virtual void Cancel()
        {
        }

        /// <summary>Called when [navigating to next].</summary>
        public virtual async Task<bool> OnNavigatingToNextAsync()
        {
            // By default a page can be left without any asynchronous check.
            return await Task.FromResult(true);
        }
    }
}
