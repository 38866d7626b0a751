using System.Collections.ObjectModel;
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard
{
    /// <summary>
    /// Interface to be implemented by the ViewModal behind the WizardPageHostControl
    /// </summary>
    public interface IWizardViewModelBase
    {
        /// <summary>
        /// Gets the back command
        /// </summary>
        ICommand BackCommand { get; }

        /// <summary>
        /// Gets the next command
        /// </summary>
        ICommand NextCommand { get; }

        /// <summary>
        /// Gets the cancel command
        /// </summary>
        ICommand CancelCommand { get; }

        /// <summary>
        /// Gets the list of pages on which user is navigating through
        /// </summary>
        ReadOnlyCollection<IWizardPage> WizardPages { get; }

        /// <summary>
        /// The currently represented page
        /// </summary>
        IWizardPage CurrentWizardPage { get; }
    }
}
