/*
 * Signs the user in if needed, on behalf of an owner view model.
 */
namespace CameraCompanion.SignIn
{
    using System.Threading.Tasks;

    using Telvonex.UI.Mvvm;

    internal interface IInitializeSignInService
    {
        Task SignInIfNeededAsync(IViewModelBase owner);
    }
}
