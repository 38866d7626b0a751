/*
 * Returns a yes or no decision on disabling remote access, given an owner view model and an
 * isRemote flag.
 */
namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    using Telvonex.UI.Mvvm;

    internal interface IRemoteAccessWarningService
    {
        bool DisableRemoteAccess(IViewModelBase owner, bool isRemote);
    }
}
