using System;

using System.Runtime.CompilerServices;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.Components.Configuration.Sites.UserAccess;
// using Common.UI.Wpf; (no such namespace in the tree; nothing of it is used here)
// using Common.Utility; (no such namespace in the tree; nothing of it is used here)

namespace CameraCompanion.Sites.Access.User.Private
{
    /// <summary>
    /// View mode for the user access control.
    /// </summary>
    internal class UserAccessControlViewModel : ViewModelBase, IUserAccessControlViewModel
    {
        #region Fields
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
        /// Null until the first SetAccountStatesAsync completes. It is replaced whole on each
        /// refresh.
        /// </summary>
        private UserAccounts userAccounts;
        #endregion
            /// <summary>
        /// Initializes a new instance of the <see cref="UserAccessControlViewModel"/> class.
        /// </summary>
        /// <param name="userAccessService">The service for user access.</param>
        /// <param name="userAccountManager">The service for user account manager.</param>
        /// <param name="cameraService">The camera service.</param>
        /// <param name="commandManagerService">The command manager service.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Existing code when enabling rule, fix when appropriate.")]
        public UserAccessControlViewModel(IUserAccessService userAccessService, IUserAccountManager userAccountManager, ICameraService cameraService, ICommandManagerService commandManagerService)
        {
            this.userAccessService = userAccessService;
            this.userAccountManager = userAccountManager;
            this.commandManagerService = commandManagerService;

            // Enable and disable need at least one camera, and each is offered only in the
            // opposite state. Their CanExecute results depend on plain properties, so they refresh
            // only when requery is invalidated.
            this.enableOperatorCommand = new RelayCommand(() => this.Enable(AccountType.Operator), () => cameraService.Cameras.Any() && !this.IsOperatorAccountEnabled);
            this.enableViewerCommand = new RelayCommand(() => this.Enable(AccountType.Viewer), () => cameraService.Cameras.Any() && !this.IsViewerAccountEnabled);
			this.disableOperatorCommand = new RelayCommand(() => this.Disable(AccountType.Operator), () => cameraService.Cameras.Any() && this.IsOperatorAccountEnabled);
            this.disableViewerCommand = new RelayCommand(() => this.Disable(AccountType.Viewer), () => cameraService.Cameras.Any() && this.IsViewerAccountEnabled);
            // Editing does not check cameras. It is available only while the account reads as
            // enabled, which also keeps it from running before userAccounts is loaded.
            this.editOperatorCommand = new RelayCommand(() => this.Edit(AccountType.Operator), () => this.IsOperatorAccountEnabled);
            this.editViewerCommand = new RelayCommand(() => this.Edit(AccountType.Viewer), () => this.IsViewerAccountEnabled);
            // Admin editing has no CanExecute, so it is always available.
            this.editAdminCommand = new RelayCommand(this.EditAdmin);
        }

        /// <summary>
        /// Gets or sets if showing account progress indicator.
        /// </summary>
        public bool IsShowingAccountProgress
        {
            get
            {
                return this.Get<bool>();
            }

            // The account flags are set only by this class, from the fetched account states.
            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets or sets if operator account is enabled.
        /// </summary>
        public bool IsOperatorAccountEnabled
        {
            get
            {
                return this.Get<bool>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets or sets if any deactivated operator accounts.
        /// </summary>
        public bool IsAnyOperatorAccountMissing
        {
            get
            {
                return this.Get<bool>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets or sets if viewer account is enabled.
        /// </summary>
        public bool IsViewerAccountEnabled
        {
            get
            {
                return this.Get<bool>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets or sets if any deactivated viewer accounts.
        /// </summary>
        public bool IsAnyViewerAccountMissing
        {
            get
            {
                return this.Get<bool>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the command for editing administrator account.
        /// </summary>
        public ICommand EditAdminCommand
        {
            get
            {
                return this.editAdminCommand;
            }
        }

        /// <summary>
        /// Gets the command for enabling operator account.
        /// </summary>
        public ICommand EnableOperatorCommand
        {
            get
            {
                return this.enableOperatorCommand;
            }
        }

        /// <summary>
        /// Gets the command for enabling viewer account.
        /// </summary>
        public ICommand EnableViewerCommand
        {
            get
            {
                return this.enableViewerCommand;
            }
        }

        /// <summary>
        /// Gets the command for disabling operator account.
        /// </summary>
        public ICommand DisableOperatorCommand
        {
            get
            {
                return this.disableOperatorCommand;
            }
        }

        /// <summary>
        /// Gets the command for disabling viewer account.
        /// </summary>
        public ICommand DisableViewerCommand
        {
            get
            {
                return this.disableViewerCommand;
            }
        }

        /// <summary>
        /// Gets the command for editing operator account.
        /// </summary>
        public ICommand EditOperatorCommand
        {
            get
            {
                return this.editOperatorCommand;
            }
        }

        /// <summary>
        /// Gets the command for editing viewer account.
        /// </summary>
        public ICommand EditViewerCommand
        {
            get
            {
                return this.editViewerCommand;
            }
        }
        #region Methods
        /// <summary>
        /// Called when view model is loaded.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();

            // The states are loaded after the base load has finished.
            await this.SetAccountStatesAsync();
        }

        /// <summary>
        /// Sets account states asynchronously.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        private async Task SetAccountStatesAsync()
        {
            // Clears the flags from a previous load, so nothing shows as enabled or missing while
            // the fetch runs.
            this.IsOperatorAccountEnabled = false;
            this.IsAnyOperatorAccountMissing = false;
            this.IsViewerAccountEnabled = false;
            this.IsAnyViewerAccountMissing = false;

            // If the fetch throws, the lines after the await never run, so the indicator stays on
            // and the flags stay cleared.
            this.IsShowingAccountProgress = true;

            this.userAccounts = await userAccessService.GetAccountStatesAsync();

            this.IsShowingAccountProgress = false;

            // Both setters dereference userAccounts, so they must run after the assignment above.
            SetOperatorAccountState();
            SetViewerAccountState();

            // Commands re-query CanExecute only here, because the flags they depend on do not
            // raise CanExecuteChanged.
            this.commandManagerService.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Sets operator account state.
        /// </summary>
        private void SetOperatorAccountState()
        {
            // OnSomeCameras counts as enabled and also raises the missing flag. Any other value
            // throws.
            switch (this.userAccounts.OperatorAccount.AccountExist)
            {
                case AccountExist.OnNoCameras:
                    this.IsOperatorAccountEnabled = false;
                    this.IsAnyOperatorAccountMissing = false;
                    break;

                case AccountExist.OnAllCameras:
                    this.IsOperatorAccountEnabled = true;
                    this.IsAnyOperatorAccountMissing = false;
                    break;

                case AccountExist.OnSomeCameras:
                    this.IsOperatorAccountEnabled = true;
                    this.IsAnyOperatorAccountMissing = true;
                    break;

                default:
                    throw Asserter.FailException(this.userAccounts.OperatorAccount.AccountExist.ToString());
            }
        }

        /// <summary>
        /// Sets viewer account state.
        /// </summary>
        private void SetViewerAccountState()
        {
            // Uses the same three-way mapping for the viewer account as for the operator account.
            switch (this.userAccounts.ViewerAccount.AccountExist)
            {
                case AccountExist.OnNoCameras:
                    this.IsViewerAccountEnabled = false;
                    this.IsAnyViewerAccountMissing = false;
                    break;

                case AccountExist.OnAllCameras:
                    this.IsViewerAccountEnabled = true;
                    this.IsAnyViewerAccountMissing = false;
                    break;

                case AccountExist.OnSomeCameras:
                    this.IsViewerAccountEnabled = true;
                    this.IsAnyViewerAccountMissing = true;
                    break;

                default:
                    throw Asserter.FailException(this.userAccounts.OperatorAccount.AccountExist.ToString());
            }
        }

        /// <summary>
        /// Edit admin account.
        /// </summary>
        private void EditAdmin()
        {
            Log.Info("ControlEvent - Edit admin account");
            // The result is not used, and no refresh follows an admin edit.
            this.userAccountManager.EditAdmin(this);
        }

        /// <summary>
        /// Enable account.
        /// </summary>
        /// <param name="accountType">Account type to enable.</param>
        private void Enable(AccountType accountType)
        {
            Log.Info("ControlEvent - Enable account: {0}", accountType);

            // Because we don't want to lock up the UI we don't await it.
            if (this.userAccountManager.Enable(this, accountType))
            {
                // Refreshes only when the manager returns true. A false result leaves the
                // displayed states unchanged.
                this.SetAccountStatesAsync().FailOnFaulted();
            }
        }

        /// <summary>
        /// Disable account.
        /// </summary>
        /// <param name="accountType">Account type to disable.</param>
        private void Disable(AccountType accountType)
        {
            Log.Info("ControlEvent - Disable account: {0}", accountType);

            // The return value, if any, is ignored, and states are refreshed after every disable.
            this.userAccountManager.Disable(this, accountType);

            // Because we don't want to lock up the UI we don't await it.
            this.SetAccountStatesAsync().FailOnFaulted();
        }

        /// <summary>
        /// Edit account.
        /// </summary>
        /// <param name="accountType">Account type to edit.</param>
        private void Edit(AccountType accountType)
        {
            Log.Info("ControlEvent - Edit account: {0}", accountType);

            // Passes the account as of the last refresh, not a freshly fetched one.
            var userAccount = this.GetUserAccount(accountType);
            if (this.userAccountManager.Edit(this, accountType, userAccount))
            {
                // Because we don't want to lock up the UI we don't await it.
                this.SetAccountStatesAsync().FailOnFaulted();
            }
        }

        /// <summary>
        /// Gets user account.
        /// </summary>
        /// <param name="accountType">Account to get.</param>
        /// <returns>The user account of the given type.</returns>
        private UserAccount GetUserAccount(AccountType accountType)
        {
            // Any type other than Operator yields the viewer account.
            return accountType == AccountType.Operator ? this.userAccounts.OperatorAccount : this.userAccounts.ViewerAccount;
        }
        #endregion
    }
}
