/*
 * Carries the two callbacks the sign-in flow runs to move on: one shows the get-started page and
 * the other shows log in. Both are checked for null at construction, and this class never replaces
 * them.
 */
using System;
using Telvonex.Core.Contracts;

namespace CameraCompanion.SignIn
{
    internal class SignInExecuteActions
    {
        public SignInExecuteActions(Action showGetStartedPage, Action showLogIn)
        {
            Parameter.RequiresNotNull(showGetStartedPage, nameof(showGetStartedPage));
            Parameter.RequiresNotNull(showLogIn, nameof(showLogIn));
            ShowGetStartedAction = showGetStartedPage;
            ShowLogInAction = showLogIn;
        }

        public Action ShowGetStartedAction { get; private set; }

        public Action ShowLogInAction { get; private set; }
    }
}
