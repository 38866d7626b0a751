/*
 * View model for the modal sign-in dialog. It ties the SignIn help id to its base class and builds
 * the embedded sign-in view model, passing itself as owner along with the deleting and
 * runtime-credentials flags from its parameters.
 */
using System;
using Telvonex.Core.Contracts;
using Common.Help;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInDialogViewModel : HelpEnabledDialogViewModelBase, ISignInDialogViewModel
    {
        public SignInDialogViewModel(SignInDialogViewModelParameters parameters, 
            Func<SignInViewModelParameters, ISignInViewModel> signInViewModelProvider, IHelpService helpService) : base(HelpId.SignIn, helpService)
        {
            SignInViewModel = signInViewModelProvider(new SignInViewModelParameters(this, parameters.IsDeleting, parameters.StoreAsRuntimeCredentials));
        }

        public ISignInViewModel SignInViewModel { get; private set; }
    }
}
