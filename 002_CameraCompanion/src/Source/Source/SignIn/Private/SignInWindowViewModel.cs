/*
 * View model for the non-modal sign-in window. It builds the embedded sign-in view model with
 * itself as owner and both flags false, and it opens the SignIn help topic, logging that action
 * first.
 */
using System;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInWindowViewModel : ExtendedWindowViewModelBase, ISignInWindowViewModel
    {
        private readonly IHelpService helpService;

        public SignInWindowViewModel(Func<SignInViewModelParameters, ISignInViewModel> signInViewModelProvider, 
            IHelpService helpService)
        {
            this.helpService = helpService;

            SignInViewModel = signInViewModelProvider(new SignInViewModelParameters(this, false, false));
        }

        public ISignInViewModel SignInViewModel { get; private set; }

        protected override void ShowHelp()
        {
            Log.Info("ControlEvent - show help id: {0}", HelpId.SignIn);
            helpService.ShowHelp(this, HelpId.SignIn);
        }
    }
}
