/*
 * Carries the caller's choices into SignInViewModel: the host that is closed when sign-in ends,
 * whether the header shows the delete text, and whether tokens are stored as runtime credentials.
 */
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.OAuth.Private
{
    internal class SignInViewModelParameters
    {
        public SignInViewModelParameters(
            IViewModelBase hostViewModel,
            bool isDeleting,
            bool storeAsRuntimeCredentials)
        {
            HostViewModel = hostViewModel;
            IsDeleting = isDeleting;
            StoreAsRuntimeCredentials = storeAsRuntimeCredentials;
        }

        public IViewModelBase HostViewModel { get; private set; }
        public bool IsDeleting { get; private set; }
        public bool StoreAsRuntimeCredentials { get; private set; }
    }
}
