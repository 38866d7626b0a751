/*
 * Bundles two required callbacks, one that shows the wizard and one that shows log-in. Both are
 * checked for null at construction, and the private setters keep them fixed afterwards.
 */
using CameraCompanion.Sites;

namespace CameraCompanion.LogIn
{
    internal class GetStartedExecuteActions
    {
        public GetStartedExecuteActions(System.Action showWizardAction, System.Action showLogInAction)
        {
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(showWizardAction);
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(showLogInAction);
            ShowWizardAction = showWizardAction;
            ShowLogInAction = showLogInAction;
        }
        public System.Action ShowWizardAction { get; private set; }
        public System.Action ShowLogInAction { get; private set; }
    }
}
