using System;
using Telvonex.Core.Contracts;

namespace CameraCompanion.SetupWizard
{
    public class WizardExecuteActions
    {
        public WizardExecuteActions(Action showSignInPage, Action showMainWindow)
        {
            Parameter.RequiresNotNull(showSignInPage, nameof(showSignInPage));
            Parameter.RequiresNotNull(showMainWindow, nameof(showMainWindow));
            ShowSignInPageAction = showSignInPage;
            ShowMainWindowAction = showMainWindow;
        }

        public Action ShowSignInPageAction { get; private set; }

        public Action ShowMainWindowAction { get; private set; }

        /// <summary>The first action, as the "Add cameras" dialog names it: the wizard is cancelled.</summary>
        public Action CancelWizardAction => ShowSignInPageAction;

        /// <summary>The second action, as the "Add cameras" dialog names it: the wizard is complete.</summary>
        public Action CompleteWizardAction => ShowMainWindowAction;
    }
}
