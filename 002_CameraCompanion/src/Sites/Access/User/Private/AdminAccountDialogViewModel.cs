using System.Runtime.CompilerServices;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Components.Configuration.Sites.UserAccess;
using System.Security;
using Common.Help;

namespace CameraCompanion.Sites.Access.User.Private
{
    /// <summary>
    /// View model for AdminAccountDialog.
    /// </summary>
    internal class AdminAccountDialogViewModel : HelpEnabledDialogViewModelBase, IAdminAccountDialogViewModel
    {
        #region Fields
        /// <summary>
        /// Kept for its Password, which validates the current-password field and seeds the
        /// new-password rule.
        /// </summary>
        private readonly IPasswordService passwordService;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminAccountDialogViewModel" /> class.
        /// </summary>
        public AdminAccountDialogViewModel(IPasswordService passwordService, IHelpService helpService)
            : base(HelpId.AdminAccountDialog, helpService)
        {
            this.passwordService = passwordService;
            // Runs after passwordService is assigned, because the rules below read from it.
            RegisterValidators();
        }

        #region Properties

        /// <summary>
        /// Gets or sets if using password or not.
        /// </summary>
        public bool IsUsingPassword { get { return this.Get<bool>(); } set { this.Set(value); } }

        /// <summary>
        /// Gets or sets the current password.
        /// </summary>
        public string CurrentPassword { get { return this.Get<string>(); } set { this.Set(value); } }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get
            {
                return this.Get<string>();
            }

            set
            {
                this.Set(value);
                // The confirm rule reads Password through a delegate, so raising change for every
                // property makes the confirm field re-check when this value changes.
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets or sets the confirmed password.
        /// </summary>
        public string ConfirmPassword { get { return this.Get<string>(); } set { this.Set(value); } }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Visibility" />
        /// for the current password text box and labels.
        /// </summary>
        public System.Windows.Visibility CurrentPasswordVisibility { get { return this.Get<System.Windows.Visibility>(); } set { this.Set(value); } }
        #endregion

        /// <summary>
        /// Register all validators for the controls to be
        /// validated.
        /// </summary>
        private void RegisterValidators()
        {
            
             // The current password is checked only while its field is visible. The stored
             // password is read again on every validation.
             RegisterValidators(() => CurrentPassword, () => this.CurrentPasswordVisibility == System.Windows.Visibility.Visible, new CurrentPasswordValidationRule(() => passwordService.Password));
            // Unlike the rule above, this passes the service password as it is at registration
            // time, not a delegate.
            this.RegisterValidators(() => this.Password, () => IsUsingPassword, new PasswordValidationRule(true, passwordService.Password));
            // Confirmation is checked only when a password is in use.
            this.RegisterValidators(() => this.ConfirmPassword, () => IsUsingPassword, new EqualPasswordValidationRule(() => this.Password));
        }
    }
}
