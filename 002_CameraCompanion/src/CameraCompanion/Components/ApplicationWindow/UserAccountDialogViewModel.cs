namespace CameraCompanion.Components.ApplicationWindow
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.Core;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;

    using global::Common.Help;
    using CameraCompanion.SignIn;

    using CameraCompanion.Cameras;
    using CameraCompanion.SignIn.UserAccount;

    /// <summary>
    /// User account dialog view model
    /// </summary>
    internal class UserAccountDialogViewModel : HelpEnabledDialogViewModelBase, IUserAccountDialogViewModel
    {
        /// <summary>
        /// The user service
        /// </summary>
        private readonly IUserService userService;

        /// <summary>
        /// The sign out command
        /// </summary>
        private readonly ICommand signOutCommand;

        /// <summary>
        /// The sign out service
        /// </summary>
        private readonly ISignOutService signOutService;

        /// <summary>
        /// The view service
        /// </summary>
        private readonly IViewService viewService;

        /// <summary>
        /// The camera service
        /// </summary>
        private readonly ICameraService cameraService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserAccountDialogViewModel"/> class.
        /// </summary>
        public UserAccountDialogViewModel(IUserService userService, IHelpService helpService, ISignOutService signOutService, IViewService viewService, ICameraService cameraService)
            : base(HelpId.UserAccountDialog, helpService)
        {
            // Name and Email start as empty strings, so bindings never see null before the account
            // has loaded.
            this.signOutService = signOutService;
            this.viewService = viewService;
            this.cameraService = cameraService;
            this.userService = userService;
            this.signOutCommand = new RelayCommand(this.SignOut);
            this.Name = string.Empty;
            this.Email = string.Empty;
        }

        /// <summary>
        /// Gets sign out command.
        /// </summary>
        public ICommand SignOutCommand
        {
            get
            {
                return this.signOutCommand;
            }
        }

        /// <summary>
        /// Gets visibility of progress ring
        /// </summary>
        public Visibility ProgressVisibility
        {
            get
            {
                return this.Get<Visibility>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets visibility of user account info which is shown when a user info has been received from the cloud service.
        /// </summary>
        public Visibility UserAccountVisibility
        {
            get
            {
                return this.Get<Visibility>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the user's email.
        /// </summary>
        public string Email
        {
            get
            {
                return this.Get<string>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the users name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.Get<string>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the visibility of the user name.
        /// If the user has no name it will not be shown.
        /// </summary>
        public Visibility NameVisibility
        {
            get
            {
                return this.Get<Visibility>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Called when loaded.
        /// </summary>
        /// <returns>A <see cref="Task"/>.</returns>
        public override async Task OnLoadedAsync()
        {
            // Clears any earlier values and shows the progress ring before the account call
            // starts. This runs again on every load.
            this.ShowProgress();
            await this.GetUserAccountInfoAsync();
        }

        /// <summary>
        /// Gets user account information.
        /// </summary>
        private async Task GetUserAccountInfoAsync()
        {
            UserAccountInfo userAccount = null;

            // Task.Run moves the service call off the calling thread. The await then resumes on
            // the captured context, so ShowUserAccount sets the bound properties from there.
            // Passing CancellationToken.None means closing the dialog does not cancel the request.
            await Task.Run(
                async () =>
                {
                    userAccount = await this.userService.GetUserAccountInfoAsync(CancellationToken.None);
                });

            this.ShowUserAccount(userAccount);
        }

        /// <summary>
        /// Displays user account information.
        /// </summary>
        /// <param name="userAccount">User account.</param>
        private void ShowUserAccount(UserAccountInfo userAccount)
        {
            // userAccount must not be null, because its members are read directly.
            this.Email = userAccount.Email;
            // Concatenation treats a null part as empty, and Trim removes the leftover space. For
            // example, "Ann" and null give "Ann", and null and null give "".
            this.Name = (userAccount.FirstName + " " + userAccount.LastName).Trim();

            // Visibility is decided from Name before the failure text below can be placed in
            // Email.
            this.NameVisibility = string.IsNullOrWhiteSpace(this.Name) ? Visibility.Collapsed : Visibility.Visible;

            // The failure text is used only when both values are blank. It goes into Email so the
            // account area is not left empty.
            if (string.IsNullOrWhiteSpace(this.Email) && string.IsNullOrWhiteSpace(this.Name))
            {
                this.Email = Properties.Resources.UserAccount_Failed;
            }

            // The visibility swap happens only after Name and Email hold their final values.
            this.ProgressVisibility = Visibility.Collapsed;
            this.UserAccountVisibility = Visibility.Visible;

            Log.Info("SolmeBex user: {0}, {1}", this.Name, this.Email);
        }

        /// <summary>
        /// Displays the progress ring.
        /// </summary>
        private void ShowProgress()
        {
            this.Name = string.Empty;
            this.Email = string.Empty;
            this.ProgressVisibility = Visibility.Visible;
            // Hidden, not Collapsed, keeps the account area's layout space reserved while the ring
            // is shown.
            this.UserAccountVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Signs out current user after checking that we are not in a wizard or logged in to a device.
        /// </summary>
        private void SignOut()
        {
            // Don't sign out while in wizard
            if (this.signOutService.IsInWizard())
            {
                // The wizard check comes first, so at most one refusal message is shown.
                // Confirmation is asked only when neither check blocks sign-out.
                this.viewService.ShowMessageBox(this, Properties.Resources.UserAccount_NoSignOutInWizard, Properties.Resources.UserAccount_CanNotSignOutTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Don't sign out if logged in to a device
            if (this.cameraService.IsLoggedIn)
            {
                this.viewService.ShowMessageBox(this, Properties.Resources.UserAccount_NoSignOutWhenLoggedIn, Properties.Resources.UserAccount_CanNotSignOutTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Regex.Unescape turns escape sequences stored in the resource text, such as \n, into
            // real characters before display.
            var result = this.viewService.ShowMessageBox(this, System.Text.RegularExpressions.Regex.Unescape(Properties.Resources.UserAccount_ConfirmSignOutMessage), Properties.Resources.UserAccount_ConfirmSignOutTitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            if (result == MessageBoxResult.Yes)
            {
                Log.Info("ControlEvent - Sign out");
                // The dialog result is set to true before sign-out is requested. Any other answer
                // leaves the user signed in with the dialog open.
                this.DialogResultCommand.Execute(true);
                this.signOutService.SignOut();
            }
        }
    }
}
