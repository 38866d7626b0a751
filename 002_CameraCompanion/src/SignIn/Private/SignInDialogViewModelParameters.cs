/*
 * Carries two flags chosen when the sign-in dialog opens: whether it is deleting, and whether
 * credentials are stored as runtime credentials.
 */
namespace CameraCompanion.SignIn.Private
{
    internal class SignInDialogViewModelParameters
    {
        public SignInDialogViewModelParameters(bool isDeleting, bool storeAsRuntimeCredentials)
        {
            IsDeleting = isDeleting;
            StoreAsRuntimeCredentials = storeAsRuntimeCredentials;
        }

        public bool IsDeleting { get; private set; }

        public bool StoreAsRuntimeCredentials { get; private set; }
    }
}
