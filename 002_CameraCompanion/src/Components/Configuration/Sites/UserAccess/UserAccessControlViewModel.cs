/*
 * Drives the user access settings panel, tracking whether the operator and viewer accounts are
 * enabled and whether any camera lacks one. On load, after each disable, and after an enable or
 * edit for which the account manager returns true, it fetches account states from the access
 * service. It turns each account's AccountExist value into a pair of bindable flags and then asks
 * the command manager to requery. The commands' can-execute checks read those flags, and the
 * enable and disable checks also require at least one camera, so the buttons follow the latest
 * fetch.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Services.Components.Cameras;
using CameraCompanion.Services.Components.UserAccess;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public class UserAccessControlViewModel : ViewModelBase, IUserAccessControlViewModel
    {
        private readonly IUserAccessService userAccessService;
        private readonly IUserAccountManager userAccountManager;
        private readonly ICommandManagerService commandManagerService;
        private readonly ICommand enableOperatorCommand;
        private readonly ICommand enableViewerCommand;
        private readonly ICommand disableOperatorCommand;
        private readonly ICommand disableViewerCommand;
        private readonly ICommand editOperatorCommand;
        private readonly ICommand editViewerCommand;
        private readonly ICommand editAdminCommand;
        /// <summary>
        /// Last fetched account states; null until the first load finishes, and replaced by each
        /// refresh. Edit reads the account it hands to the manager from here.
        /// </summary>
        private UserAccounts userAccounts;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Existing code when enabling rule, fix when appropriate.")]
        public UserAccessControlViewModel(IUserAccessService userAccessService, IUserAccountManager userAccountManager, ICameraService cameraService, ICommandManagerService commandManagerService)
        {
            this.userAccessService = userAccessService;
            this.userAccountManager = userAccountManager;
            this.commandManagerService = commandManagerService;
            // Enabling needs at least one camera and an account that is not yet enabled; the
            // camera list is read again each time the predicate is evaluated.
            enableOperatorCommand = new RelayCommand(() => Enable(AccountType.Operator), () => cameraService.Cameras.Any() && !IsOperatorAccountEnabled);
            enableViewerCommand = new RelayCommand(() => Enable(AccountType.Viewer), () => cameraService.Cameras.Any() && !IsViewerAccountEnabled);
            disableOperatorCommand = new RelayCommand(() => Disable(AccountType.Operator), () => cameraService.Cameras.Any() && IsOperatorAccountEnabled);
            disableViewerCommand = new RelayCommand(() => Disable(AccountType.Viewer), () => cameraService.Cameras.Any() && IsViewerAccountEnabled);
            // Editing needs only the account to be enabled, so unlike enable and disable it does
            // not depend on any camera being present.
            editOperatorCommand = new RelayCommand(() => Edit(AccountType.Operator), () => IsOperatorAccountEnabled);
            editViewerCommand = new RelayCommand(() => Edit(AccountType.Viewer), () => IsViewerAccountEnabled);
            // The admin edit command is built without a can-execute predicate.
            editAdminCommand = new RelayCommand(EditAdmin);
        }

        public bool IsShowingAccountProgress
        {
            get { return Get<bool>("IsShowingAccountProgress"); }
            private set { Set(value, "IsShowingAccountProgress"); }
        }

        public bool IsOperatorAccountEnabled
        {
            get { return Get<bool>("IsOperatorAccountEnabled"); }
            private set { Set(value, "IsOperatorAccountEnabled"); }
        }

        /// <summary>
        /// Set only for the AnyCamNotExisting state, in which IsOperatorAccountEnabled is also set
        /// to true.
        /// </summary>
        public bool IsAnyOperatorAccountMissing
        {
            get { return Get<bool>("IsAnyOperatorAccountMissing"); }
            private set { Set(value, "IsAnyOperatorAccountMissing"); }
        }

        public bool IsViewerAccountEnabled
        {
            get { return Get<bool>("IsViewerAccountEnabled"); }
            private set { Set(value, "IsViewerAccountEnabled"); }
        }

        public bool IsAnyViewerAccountMissing
        {
            get { return Get<bool>("IsAnyViewerAccountMissing"); }
            private set { Set(value, "IsAnyViewerAccountMissing"); }
        }

        public ICommand EditAdminCommand { get { return editAdminCommand; } }
        public ICommand EnableOperatorCommand { get { return enableOperatorCommand; } }
        public ICommand EnableViewerCommand { get { return enableViewerCommand; } }
        public ICommand DisableOperatorCommand { get { return disableOperatorCommand; } }
        public ICommand DisableViewerCommand { get { return disableViewerCommand; } }
        public ICommand EditOperatorCommand { get { return editOperatorCommand; } }
        public ICommand EditViewerCommand { get { return editViewerCommand; } }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            // ConfigureAwait(true) resumes on the captured context, so the bound properties are
            // set there after the fetch.
            await SetAccountStatesAsync().ConfigureAwait(true);
        }

        private async Task SetAccountStatesAsync()
        {
            // All flags are cleared before the fetch, so the view shows no account as enabled
            // while it waits for the service.
            IsOperatorAccountEnabled = false;
            IsAnyOperatorAccountMissing = false;
            IsViewerAccountEnabled = false;
            IsAnyViewerAccountMissing = false;
            IsShowingAccountProgress = true;
            userAccounts = await userAccessService.GetAccountStatesAsync().ConfigureAwait(true);
            IsShowingAccountProgress = false;
            SetOperatorAccountState();
            SetViewerAccountState();
            // The flags changed without any command executing, so the command manager is asked to
            // re-evaluate the can-execute checks; without this, buttons could keep the states they
            // had before the fetch.
            commandManagerService.InvalidateRequerySuggested();
        }

        private void SetOperatorAccountState()
        {
            // Maps the state to two flags: NotExisting gives enabled false and missing false,
            // Enabled gives true and false, AnyCamNotExisting gives true and true; any other value
            // throws through Asserter.
            switch (userAccounts.OperatorAccount.AccountExist)
            {
                case AccountExist.NotExisting:
                    IsOperatorAccountEnabled = false;
                    IsAnyOperatorAccountMissing = false;
                    break;
                case AccountExist.Enabled:
                    IsOperatorAccountEnabled = true;
                    IsAnyOperatorAccountMissing = false;
                    break;
                case AccountExist.AnyCamNotExisting:
                    IsOperatorAccountEnabled = true;
                    IsAnyOperatorAccountMissing = true;
                    break;
                default:
                    throw Asserter.FailException(userAccounts.OperatorAccount.AccountExist.ToString());
            }
        }

        private void SetViewerAccountState()
        {
            // Same mapping as for the operator account, applied to the viewer flags.
            switch (userAccounts.ViewerAccount.AccountExist)
            {
                case AccountExist.NotExisting:
                    IsViewerAccountEnabled = false;
                    IsAnyViewerAccountMissing = false;
                    break;
                case AccountExist.Enabled:
                    IsViewerAccountEnabled = true;
                    IsAnyViewerAccountMissing = false;
                    break;
                case AccountExist.AnyCamNotExisting:
                    IsViewerAccountEnabled = true;
                    IsAnyViewerAccountMissing = true;
                    break;
                default:
                    throw Asserter.FailException(userAccounts.ViewerAccount.AccountExist.ToString());
            }
        }

        private void EditAdmin()
        {
            Log.Info("ControlEvent - Edit admin account");
            // Unlike the other actions, no state refresh follows an admin edit.
            userAccountManager.EditAdmin(this);
        }

        private void Enable(AccountType accountType)
        {
            Log.Info("ControlEvent - Enable account: {0}", accountType);
            // The refresh runs only when the manager returns true, so a false result leaves the
            // flags and the cached accounts untouched.
            if (userAccountManager.Enable(this, accountType))
            {
                // Started without awaiting, so the command returns before the new states arrive.
                SetAccountStatesAsync().FailOnFaulted();
            }
        }

        private void Disable(AccountType accountType)
        {
            Log.Info("ControlEvent - Disable account: {0}", accountType);
            userAccountManager.Disable(this, accountType);
            // The result of Disable is not checked, so states are fetched again after every
            // disable attempt.
            SetAccountStatesAsync().FailOnFaulted();
        }

        private void Edit(AccountType accountType)
        {
            Log.Info("ControlEvent - Edit account: {0}", accountType);
            // The last fetched record for this account type is handed to the manager along with
            // the type.
            UserAccount userAccount = GetUserAccount(accountType);
            if (userAccountManager.Edit(this, accountType, userAccount))
            {
                SetAccountStatesAsync().FailOnFaulted();
            }
        }

        private UserAccount GetUserAccount(AccountType accountType)
        {
            // Any type other than Operator yields the viewer account.
            if (accountType == AccountType.Operator)
            {
                return userAccounts.OperatorAccount;
            }

            return userAccounts.ViewerAccount;
        }
    }
}
