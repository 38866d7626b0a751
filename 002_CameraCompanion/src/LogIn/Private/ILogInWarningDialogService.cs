/*
 * Shows a warning dialog for a remote access upgrade result, returning a log-in result.
 */
using CameraCompanion.RemoteAccess;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.LogIn.Private
{
    internal interface ILogInWarningDialogService
    {
        LogInResult ShowWarningDialog(ViewModelBase owner, RemoteAccessUpgradeResult installUpgradeRemoteAccessResult);
    }
}
