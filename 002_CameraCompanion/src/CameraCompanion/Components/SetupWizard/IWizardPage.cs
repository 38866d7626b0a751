using Telvonex.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.Components.SetupWizard
{
    /// <summary>
    /// Defines the basic functionality of the wizard page
    /// </summary>
    public interface IWizardPage : IViewModelBase, IHelpSource
    {
        /// <summary>
        /// Gets or sets a value indicating whether user can go back.
        /// </summary>
        bool CanNavigateToPrevious { get; set; }

        /// <summary>
        /// Gets a value indicating whether user can go next.
        /// </summary>
        bool CanNavigateToNext { get; }

        /// <summary>
        /// Gets or sets the index of the page.
        /// </summary>
        int PageIndex { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is skipped.
        /// </summary>
        bool IsSkipped { get; }

        /// <summary>
        /// Applies the configuration result into underlying data structure
        /// </summary>
        /// <param name="configurationResult">The configuration result.</param>
        void ApplyConfigurationResult(ConfigurationResult configurationResult);

        /// <summary>
        /// Updates the specified configuration with data from the UI.
        /// Note that if there is no data represented in the UI, just don't update
        /// the configurationResult
        /// </summary>
        /// <param name="configurationResult">The configuration result.</param>
        void AppendConfigurationResult(ConfigurationResult configurationResult);

        /// <summary>
        /// Executed when about to navigate to next page
        /// </summary>
        /// <returns>
        /// The value indicates whether to allow navigating to next page
        /// </returns>
        bool OnNavigatingToNext();

        /// <summary>
        /// Executed when about to navigate to previous page
        /// </summary>
        /// <returns>
        /// The value indicates whether to allow navigating to previous page
        /// </returns>
        bool OnNavigatingToPrevious();
    }
}
