/*
 * Describes the wizard shell: Back, Next and Cancel commands, the ordered read-only list of pages,
 * and the page that is currently shown.
 */
namespace CameraCompanion.SetupWizard
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    internal interface IWizardViewModelBase
    {
        ICommand BackCommand { get; }
        ICommand NextCommand { get; }
        ICommand CancelCommand { get; }
        ReadOnlyCollection<IWizardPage> WizardPages { get; }
        IWizardPage CurrentWizardPage { get; }
    }
}
