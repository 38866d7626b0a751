/*
 * Opens the sign-in UI in two forms. SignIn shows the modal dialog built from its flags and
 * returns a plain bool, while SignInAsync shows the non-modal window and returns the view
 * service's task. Both call NativeMethods.ClearCache before showing anything, and both reject a
 * null host.
 */
using System;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInService : ISignInService
    {
        private readonly IViewService viewService;
        private readonly Func<ISignInWindowViewModel> signInWindowViewModelProvider;
        private readonly Func<SignInDialogViewModelParameters, ISignInDialogViewModel> signInDialogViewModelProvider;

        public SignInService(IViewService viewService, 
            Func<SignInDialogViewModelParameters, ISignInDialogViewModel> signInDialogViewModelProvider, 
            Func<ISignInWindowViewModel> signInWindowViewModelProvider)
        {
            this.viewService = viewService;
            this.signInDialogViewModelProvider = signInDialogViewModelProvider;
            this.signInWindowViewModelProvider = signInWindowViewModelProvider;
        }

        public bool SignIn(IViewModelBase host, bool storeAsRuntimeCredentials = false, bool isDelete = false)
        {
            Parameter.RequiresNotNull(host);

            // The dialog's view model is created before the cache is cleared, while SignInAsync
            // clears the cache before creating the window's view model.
            var viewModel = signInDialogViewModelProvider(new SignInDialogViewModelParameters(isDelete, storeAsRuntimeCredentials));
            NativeMethods.ClearCache();
            var result = viewService.ShowDialog<SignInDialog>(host, viewModel);
            // ShowDialog yields a nullable result; both false and null count as failure.
            return result == true;
        }

        public Task SignInAsync(IViewModelBase host)
        {
            Parameter.RequiresNotNull(host);

            NativeMethods.ClearCache();
            var viewModel = signInWindowViewModelProvider();
            return viewService.ShowAsync<SignInWindow>(host, viewModel);
        }
    }
}
