using System;
using Telvonex.Core.Contracts;

namespace CameraCompanion.SetupWizard
{
    internal class WizardExecuteActions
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
    }
}
