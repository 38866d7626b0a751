/*
 * Turns a remote-access upgrade result into a warning for the user. For both handled results it
 * first logs the user out, then shows either the client-upgrade dialog or an informational message
 * box, and reports the login as canceled.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.RemoteAccess;
using CameraCompanion.Properties;
using System.Windows;
using CameraCompanion.Components.LogIn.Private;

namespace CameraCompanion.LogIn.Private
{
    class LogInWarningDialogService : ILogInWarningDialogService
    {
        private readonly ILogOutService logOutService;
        private readonly IViewService viewService;
        /// <summary>
        /// This is a factory, so each warning gets a newly created view model.
        /// </summary>
        private readonly Func<IClientNeedUpgradeWarningViewModel> clientNeedUpgradeWarningViewModel;

        public LogInWarningDialogService(ILogOutService logOutService, IViewService viewService, Func<IClientNeedUpgradeWarningViewModel> clientNeedUpgradeWarningViewModel)
        {
            this.logOutService = logOutService;
            this.viewService = viewService;
            this.clientNeedUpgradeWarningViewModel = clientNeedUpgradeWarningViewModel;
        }

        /// <summary>
        /// Only two enum values are accepted, and both give Canceled, so a caller should call this
        /// only after deciding a warning is needed.
        /// </summary>
        public LogInResult ShowWarningDialog(ViewModelBase owner, RemoteAccessUpgradeResult installUpgradeRemoteAccessResult)
        {
            switch (installUpgradeRemoteAccessResult)
            {
                case RemoteAccessUpgradeResult.ClientUpgradeNeeded:
                    // Logging out before the dialog is shown means session state is cleared
                    // whatever the user does in the dialog.
                    this.logOutService.LogOut();
                    this.viewService.ShowDialog<ClientNeedUpgradeWarningDialog>(owner, this.clientNeedUpgradeWarningViewModel());
                    return LogInResult.Canceled;
                case RemoteAccessUpgradeResult.AcapIncompatibleAndRemote:
                    this.logOutService.LogOut();
                    // An OK-only information box built from the resource text and title; its
                    // result is not used.
                    this.viewService.ShowMessageBox(
                        owner,
                        Resources.LogInWarningDialogGoLocalText,
                        Resources.LogInWarningDialogGoLocalTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return LogInResult.Canceled;
                default:
                    // Any other value is treated as a programming error, and the exception from
                    // Asserter.FailException is thrown instead of a result being returned.
                    throw Asserter.FailException("Invalid result: {0}", installUpgradeRemoteAccessResult);
            }
        }
    }
}
