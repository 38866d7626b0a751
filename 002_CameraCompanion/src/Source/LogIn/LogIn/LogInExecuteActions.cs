/*
 * Bundles the four navigation callbacks that LogInControlViewModel wires into its commands and
 * child view models. Each is checked for null at construction, so the commands can invoke them
 * without further checks.
 */
using System;
using Telvonex.Core.Contracts;

namespace CameraCompanion.LogIn
{
    internal class LogInExecuteActions
    {
        /// <summary>
        /// Parameter names differ from the properties: showWorkspaceAction fills
        /// ShowWorkspacesAction and showGetStartedPage fills ShowGetStartedPageAction.
        /// </summary>
        public LogInExecuteActions(Action showWizardAction, Action showWorkspaceAction, Action showGetStartedPage, Action showSignInPage)
        {
            Parameter.RequiresNotNull(showWizardAction, nameof(showWizardAction));
            Parameter.RequiresNotNull(showWorkspaceAction, nameof(showWorkspaceAction));
            Parameter.RequiresNotNull(showGetStartedPage, nameof(showGetStartedPage));
            Parameter.RequiresNotNull(showSignInPage, nameof(showSignInPage));
            ShowWizardAction = showWizardAction;
            ShowWorkspacesAction = showWorkspaceAction;
            ShowGetStartedPageAction = showGetStartedPage;
            ShowSignInPageAction = showSignInPage;
        }

        /// <summary>
        /// The private setters are assigned only in the constructor, so these stay non-null after
        /// construction.
        /// </summary>
        public Action ShowWizardAction { get; private set; }

        public Action ShowWorkspacesAction { get; private set; }

        public Action ShowGetStartedPageAction { get; private set; }

        public Action ShowSignInPageAction { get; private set; }
    }
}
