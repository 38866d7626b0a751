namespace CameraCompanion.SignIn
{
    using System.Threading.Tasks;

    using Telvonex.UI.Mvvm;

    internal interface ISignInService
    {
        /// <summary>
        /// Shows dialog to let the user sign in.
        /// Will not show dialog and return false if the user is already signed in.
        /// </summary>
        /// <param name="host">The parent of the sign in dialog</param>
        /// <param name="storeAsRuntimeCredentials">
        /// Control wether the credentials are stored as runtime credentials or as normal credentials.
        /// </param>
        /// <param name="isDelete">Indicates that the operation requires a signin</param>
        /// <returns>True if the user signed in</returns>
        bool SignIn(IViewModelBase host, bool storeAsRuntimeCredentials = false, bool isDelete = false);
        /// <summary>
        /// SignInAsync has no result and none of SignIn's optional flags, so callers cannot learn
        /// from it whether the user signed in.
        /// </summary>
        Task SignInAsync(IViewModelBase host);
    }
}
