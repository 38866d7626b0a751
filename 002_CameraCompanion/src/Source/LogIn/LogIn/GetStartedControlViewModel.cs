/*
 * Backs the get-started page. It exposes a wizard command and an import-site child view model,
 * both wired to navigation callbacks from GetStartedExecuteActions. It has no state of its own
 * apart from these two members.
 */
using System;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using Common.Help;
using CameraCompanion.Components.ApplicationWindow;
using CameraCompanion.Sites.Import;
using Telvonex.Core.Contracts;

namespace CameraCompanion.LogIn
{
    internal class GetStartedControlViewModel : ViewModelBase, IGetStartedControlViewModel, IMainWindowContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetStartedControlViewModel"/> class.
        /// </summary>
        /// <param name="executeActions">The user triggered actions.</param>
        /// <param name="importSiteControlViewModelProvider">The import site control view model provider.</param>
        public GetStartedControlViewModel(GetStartedExecuteActions executeActions, Func<Action, Func<bool>, IImportSiteControlViewModel> importSiteControlViewModelProvider)
        {
            // The wizard runs directly with no site-limit check, unlike the sign-in page.
            ShowWizardCommand = new RelayCommand(executeActions.ShowWizardAction);

            // Import is always enabled here, whereas the sign-in page blocks it during a log-in.
            Func<bool> importSiteLimitNotReached = () => true;
            // The import view model's callback leads to the log-in page.
            ImportSiteControlViewModel = importSiteControlViewModelProvider(executeActions.ShowLogInAction, importSiteLimitNotReached);
        }

        public IImportSiteControlViewModel ImportSiteControlViewModel { get; private set; }

        public ICommand ShowWizardCommand { get; private set; }

        public HelpId HelpId
        {
            get { return HelpId.GetStartedPage; }
        }
    }
}
