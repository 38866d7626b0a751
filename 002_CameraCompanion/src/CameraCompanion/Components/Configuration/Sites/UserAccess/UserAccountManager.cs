/*
 * Runs the user-access actions for a site: enabling, editing and disabling the Operator and Viewer
 * accounts, and changing the administrator password. Each action that takes input first shows a
 * modal account dialog, and only an accepted result goes on. The manager then starts the async
 * service call, hands the task to the progress service, and reads task.Result, which blocks until
 * the work finishes. Cameras that failed are listed in an error dialog. For the admin password, it
 * also rolls back when every camera fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;
using Services.Components.Cameras;
using Services.Components.Password;
using Services.Components.UserAccess;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public class UserAccountManager : IUserAccountManager
    {
        private readonly IUserAccessService userAccessService;
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        private readonly IChangePasswordService changePasswordService;
        /// <summary>
        /// The dialog factory's second argument is false when enabling and true when editing.
        /// </summary>
        private readonly Func<AccountType, bool, IAccountDialogViewModel> enableDialogProvider;
        private readonly Func<IEnumerable<Camera>, bool, IErrorDialogViewModel> errorDialogProvider;
        private readonly Func<IAdminAccountDialogViewModel> adminDialogProvider;
        private readonly ICameraService cameraService;

        public UserAccountManager(IUserAccessService userAccessService, 
            IProgressService progressService, 
            IViewService viewService,
            IChangePasswordService changePasswordService,
            Func<AccountType, bool, IAccountDialogViewModel> enableDialogProvider, 
            Func<IEnumerable<Camera>, bool, IErrorDialogViewModel> errorDialogProvider, 
            Func<IAdminAccountDialogViewModel> adminDialogProvider,
            ICameraService cameraService)
        {
            this.userAccessService = userAccessService;
            this.progressService = progressService;
            this.viewService = viewService;
            this.changePasswordService = changePasswordService;
            this.enableDialogProvider = enableDialogProvider;
            this.errorDialogProvider = errorDialogProvider;
            this.adminDialogProvider = adminDialogProvider;
            this.cameraService = cameraService;
        }

        public bool Enable(IViewModelBase host, AccountType accountType)
        {
            IAccountDialogViewModel accountDialogViewModel = enableDialogProvider(accountType, false);
            bool? dlgResult = viewService.ShowDialog<AccountDialog>(host, accountDialogViewModel);

            // A null result, such as a dialog closed without a choice, counts as cancel.
            if (dlgResult.HasValue && dlgResult.Value)
            {
                string message = accountType == AccountType.Operator
                    ? Resources.UserAccess_EnableOperatorText
                    : Resources.UserAccess_EnableViewerText;

                var task = GetAddOrUpdateAsync(accountType, accountDialogViewModel);
                
                progressService.ShowProgressDialog(host, task, accountDialogViewModel.DialogTitle, message, null);

                if (!task.Result.Successful)
                {
                    ShowErrorDialog(host, task.Result.CamerasWithError, false);
                }

                // This returns true whenever the dialog was accepted, even if some cameras failed.
                return true;
            }

            return false;
        }

        public void Disable(IViewModelBase host, AccountType accountType)
        {
            // Disable shows no dialog to ask first. Each helper starts the removal and shows its
            // own progress dialog before returning the task.
            var task = accountType == AccountType.Operator ? DisableOperatorAsync(host) : DisableViewerAsync(host);
            
            if (!task.Result.Successful)
            {
                ShowErrorDialog(host, task.Result.CamerasWithError, false);
            }
        }

        public bool Edit(IViewModelBase host, AccountType accountType, UserAccount userAccount)
        {
            IAccountDialogViewModel accountDialogViewModel = enableDialogProvider(accountType, true);
            // Only the PTZ flag and the password on/off state are preloaded. The password fields
            // start empty.
            accountDialogViewModel.CanUsePtz = userAccount.CanUsePtz;
            accountDialogViewModel.IsUsingPassword = userAccount.HasPassword;

            bool? dlgResult = viewService.ShowDialog<AccountDialog>(host, accountDialogViewModel);

            if (dlgResult.HasValue && dlgResult.Value)
            {
                string message = GetUpdateMessage(accountType);

                Task<AccountOperationResult> task = GetAddOrUpdateAsync(accountType, accountDialogViewModel);
                
                progressService.ShowProgressDialog(host, task, accountDialogViewModel.DialogTitle, message, null);

                if (!task.Result.Successful)
                {
                    ShowErrorDialog(host, task.Result.CamerasWithError, false);
                }

                return true;
            }

            return false;
        }

        public void EditAdmin(IViewModelBase host)
        {
            IAdminAccountDialogViewModel adminAccountDialogViewModel = adminDialogProvider();
            adminAccountDialogViewModel.IsUsingPassword = changePasswordService.IsPasswordProtected;
            // The current-password field appears only when a password is already set. That also
            // switches the dialog's current-password check on or off.
            adminAccountDialogViewModel.CurrentPasswordVisibility = changePasswordService.IsPasswordProtected
                ? Visibility.Visible
                : Visibility.Collapsed;

            bool? dlgResult = viewService.ShowDialog<AdminAccountDialog>(host, adminAccountDialogViewModel);

            if (dlgResult.HasValue && dlgResult.Value)
            {
                // When the password is turned off, the default password is sent instead.
                string password = adminAccountDialogViewModel.IsUsingPassword
                    ? adminAccountDialogViewModel.Password
                    : DefaultCredentials.DefaultTelvonexPassword;

                var task = changePasswordService.ChangePasswordAsync(password);

                progressService.ShowProgressDialog(host, task, 
                    Resources.UserAccess_EditAdminTitle, Resources.UserAccess_UpdateAdminText, null);

                // Each result covers one camera. Every type other than Success counts as a
                // failure.
                var camerasWithError = task.Result
                    .Where(result => result.ResultType != ChangePasswordResultType.Success)
                    .Select(result => result.Camera)
                    .ToList();

                if (camerasWithError.Any())
                {
                    bool allCamerasFailed = false;
                    // The number of failed results is compared with the number of distinct serial
                    // numbers. For example, cameras with serials A, A and B form 2 groups, so 2
                    // failures mark all as failed. With only one failure, nothing is rolled back
                    // and the partial-failure text is shown.
                    if (camerasWithError.Count() == cameraService.Cameras.GroupBy(c => c.SerialNumber).Count())
                    {
                        allCamerasFailed = true;
                        RollbackAdminPassword(camerasWithError);
                    }
                    ShowErrorDialog(host, camerasWithError, allCamerasFailed);
                }
            }
        }

        /// <summary>
        /// Sets each listed camera's password to the one stored in its Credentials. It runs only
        /// when every camera failed.
        /// </summary>
        private void RollbackAdminPassword(IEnumerable<Camera> camerasWithError)
        {
            foreach (var cam in camerasWithError)
            {
                cameraService.ChangePassword(cam.Id, cam.Credentials.Password);
            }
        }

        private Task<AccountOperationResult> DisableOperatorAsync(IViewModelBase host)
        {
            var task = userAccessService.RemoveOperatorAccountAsync();

            string title = Resources.UserAccess_DisableOperatorTitle;
            string message = Resources.UserAccess_DisableOperatorText;

            progressService.ShowProgressDialog(host, task, title, message, null);

            return task;
        }

        private Task<AccountOperationResult> DisableViewerAsync(IViewModelBase host)
        {
            var task = userAccessService.RemoveViewerAccountAsync();

            string title = Resources.UserAccess_DisableViewerTitle;
            string message = Resources.UserAccess_DisableViewerText;

            progressService.ShowProgressDialog(host, task, title, message, null);

            return task;
        }

        private static string GetUpdateMessage(AccountType accountType)
        {
            return accountType == AccountType.Operator
                ? Resources.UserAccess_UpdateOperatorText
                : Resources.UserAccess_UpdateViewerText;
        }

        /// <summary>
        /// Any account type other than Operator is sent to the Viewer call.
        /// </summary>
        private Task<AccountOperationResult> GetAddOrUpdateAsync(AccountType accountType, IAccountDialogViewModel accountDialogViewModel)
        {
            string password = accountDialogViewModel.IsUsingPassword
                ? accountDialogViewModel.Password
                : DefaultCredentials.DefaultTelvonexPassword;

            return accountType == AccountType.Operator
                ? userAccessService.AddOrUpdateOperatorAccountAsync(password, accountDialogViewModel.CanUsePtz)
                : userAccessService.AddOrUpdateViewerAccountAsync(password, accountDialogViewModel.CanUsePtz);
        }

        /// <summary>
        /// The factory gets the failed cameras and the all-failed flag. That flag picks the
        /// dialog's warning text.
        /// </summary>
        private void ShowErrorDialog(IViewModelBase host, IEnumerable<Camera> camerasWithError, bool allCamerasFailed)
        {
            viewService.ShowDialog<ErrorDialog>(host, errorDialogProvider(camerasWithError, allCamerasFailed));
        }
    }
}
