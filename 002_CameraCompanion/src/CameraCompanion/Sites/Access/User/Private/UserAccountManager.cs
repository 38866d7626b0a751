/*
 * Runs the user-account flows for a site: enabling, editing and disabling operator or viewer
 * accounts, and changing the admin password. Each flow shows a dialog and, on confirmation, starts
 * an async operation on the cameras. A progress dialog is shown over that task, and then its
 * Result is read. If any camera failed, an error dialog lists those cameras. For the admin
 * password, when every distinct camera fails, the old passwords are pushed back before the error
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.Components.Configuration.Sites.UserAccess;

namespace CameraCompanion.Sites.Access.User.Private
{
    internal class UserAccountManager : IUserAccountManager
    {
        private readonly IUserAccessService userAccessService;
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        private readonly IChangePasswordService changePasswordService;
        private readonly Func<AccountType, bool, IAccountDialogViewModel> enableDialogProvider;
        private readonly Func<IEnumerable<Camera>, bool, IErrorDialogViewModel> errorDialogProvider;
        private readonly Func<IAdminAccountDialogViewModel> adminDialogProvider;
        private readonly ICameraService cameraService;

        public UserAccountManager(IUserAccessService userAccessService, IProgressService progressService, IViewService viewService,
            IChangePasswordService changePasswordService, Func<AccountType, bool, IAccountDialogViewModel> enableDialogProvider,
            Func<IEnumerable<Camera>, bool, IErrorDialogViewModel> errorDialogProvider, Func<IAdminAccountDialogViewModel> adminDialogProvider, ICameraService cameraService)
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
            // Passing false puts the dialog view model in enable mode, which selects the enable
            // title.
            var viewModel = enableDialogProvider(accountType, false);
            var result = viewService.ShowDialog<AccountDialog>(host, viewModel);

            // Only an explicit true dialog result starts the account operation. Any other result
            // returns false without touching the cameras.
            if (result == true)
            {
                var progressText = accountType == AccountType.Operator ? Resources.UserAccess_EnableOperatorText : Resources.UserAccess_EnableViewerText;
                // The task is started before the progress dialog opens. Result is read only after
                // ShowProgressDialog returns, and that value drives the error check.
                var getAddOrUpdateTask = GetAddOrUpdateAsync(accountType, viewModel);

                progressService.ShowProgressDialog(host, getAddOrUpdateTask, viewModel.DialogTitle, progressText);

                if (!getAddOrUpdateTask.Result.Successful)
                {
                    ShowErrorDialog(host, getAddOrUpdateTask.Result.CamerasWithError);
                }
                // Returns true whenever the user confirmed, even if some cameras reported errors.
                return true;
            }

            return false;
        }

        public void Disable(IViewModelBase host, AccountType accountType)
        {
            // There is no confirmation dialog here. Any type other than Operator takes the viewer
            // removal path. Each helper shows its own progress dialog before returning the task.
            var getRemoveTask = accountType == AccountType.Operator ? DisableOperatorAsync(host) : DisableViewerAsync(host);

            if (!getRemoveTask.Result.Successful)
            {
                ShowErrorDialog(host, getRemoveTask.Result.CamerasWithError);
            }
        }

        public bool Edit(IViewModelBase host, AccountType accountType, UserAccount userAccount)
        {
            // Edit mode starts from the stored account's PTZ and password flags, replacing the
            // constructor defaults of true.
            var viewModel = enableDialogProvider(accountType, true);
            viewModel.CanUsePtz = userAccount.CanUsePtz;
            viewModel.IsUsingPassword = userAccount.HasPassword;

            var result = viewService.ShowDialog<AccountDialog>(host, viewModel);

            if (result == true)
            {
                var progressText = GetUpdateMessage(accountType);
                var getAddOrUpdateTask = GetAddOrUpdateAsync(accountType, viewModel);

                progressService.ShowProgressDialog(host, getAddOrUpdateTask, viewModel.DialogTitle, progressText);

                if (!getAddOrUpdateTask.Result.Successful)
                {
                    ShowErrorDialog(host, getAddOrUpdateTask.Result.CamerasWithError);
                }

                return true;
            }

            return false;
        }

        public void EditAdmin(IViewModelBase host)
        {

            var viewModel = adminDialogProvider();

            // The current-password field is shown only when the cameras are already password
            // protected, and IsUsingPassword starts from the same flag.
            viewModel.IsUsingPassword = changePasswordService.IsPasswordProtected;
            viewModel.CurrentPasswordVisibility = changePasswordService.IsPasswordProtected ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            var dialogResult = viewService.ShowDialog<AdminAccountDialog>(host, viewModel);

            if (dialogResult == true)
            {
                // Turning the password off writes DefaultCredentials.DefaultTelvonexPassword
                // rather than an empty value; GetAddOrUpdateAsync does the same for operator and
                // viewer accounts.
                var password = viewModel.IsUsingPassword ? viewModel.Password : DefaultCredentials.DefaultTelvonexPassword;

                var changePasswordTask = changePasswordService.ChangePasswordAsync(password);

                progressService.ShowProgressDialog(host, changePasswordTask, Resources.UserAccess_EditAdminTitle, Resources.UserAccess_UpdateAdminText);

                // Each per-camera result whose type is not Ok counts as a failure, and its Camera
                // is collected for the error dialog.
                var unsuccessfulResults = changePasswordTask.Result.Where(result => result.ResultType != ChangePasswordResultType.Ok).ToList();


                var camerasWithError = unsuccessfulResults.Select(result => result.Camera).ToList();
                if (camerasWithError.Any())
                {
                    bool allCamerasFailed = false;

                    // Cameras are grouped by serial number, so several entries for one device
                    // count once. For example, entries with serials A, A and B make 2 groups, so 2
                    // failed results mean every device failed. That case triggers the rollback and
                    // the all-failed form of the error dialog.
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
        /// Sends each failed camera's stored Credentials.Password back through
        /// cameraService.ChangePassword, one call per camera, in list order.
        /// </summary>
        private void RollbackAdminPassword(IEnumerable<Camera> camerasWithError)
        {
            foreach (var camera in camerasWithError)
            {
                cameraService.ChangePassword(camera.Id, camera.Credentials.Password);
            }
        }

        /// <summary>
        /// Shows the progress dialog over the removal task and returns that same task, so Disable
        /// can read its Result.
        /// </summary>
        private Task<AccountOperationResult> DisableOperatorAsync(IViewModelBase host)
        {
            var task = userAccessService.RemoveOperatorAccountAsync();
            var progressTitle = Resources.UserAccess_DisableOperatorTitle;
            var progressText = Resources.UserAccess_DisableOperatorText;

            progressService.ShowProgressDialog(host, task, progressTitle, progressText);
            return task;
        }

        private Task<AccountOperationResult> DisableViewerAsync(IViewModelBase host)
        {
            var task = userAccessService.RemoveViewerAccountAsync();
            var progressTitle = Resources.UserAccess_DisableViewerTitle;
            var progressText = Resources.UserAccess_DisableViewerText;

            progressService.ShowProgressDialog(host, task, progressTitle, progressText);
            return task;
        }

        private static string GetUpdateMessage(AccountType accountType)
        {
            return accountType == AccountType.Operator ? Resources.UserAccess_UpdateOperatorText : Resources.UserAccess_UpdateViewerText;
        }

        /// <summary>
        /// Any type other than Operator goes to the viewer call. The PTZ flag from the dialog is
        /// passed on unchanged.
        /// </summary>
        private Task<AccountOperationResult> GetAddOrUpdateAsync(AccountType accountType, IAccountDialogViewModel accountDialogViewModel)
        {
            var password = accountDialogViewModel.IsUsingPassword ? accountDialogViewModel.Password : DefaultCredentials.DefaultTelvonexPassword;

            return accountType == AccountType.Operator ?
                    userAccessService.AddOrUpdateOperatorAccountAsync(password, accountDialogViewModel.CanUsePtz) :
                    userAccessService.AddOrUpdateViewerAccountAsync(password, accountDialogViewModel.CanUsePtz);
        }

        /// <summary>
        /// allCamerasFailed defaults to false, so only the rollback case in EditAdmin passes true.
        /// </summary>
        private void ShowErrorDialog(IViewModelBase host, IEnumerable<Camera> camerasWithError, bool allCamerasFailed = false)
        {
            var viewModel = errorDialogProvider(camerasWithError, allCamerasFailed);
            viewService.ShowDialog<ErrorDialog>(host, viewModel);
        }
    }
}
