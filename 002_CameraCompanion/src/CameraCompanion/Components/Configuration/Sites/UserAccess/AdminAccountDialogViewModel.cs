/*
 * View model for the administrator account dialog. It holds the current, new and confirmation
 * passwords plus the choice to use a password, and it registers one validation rule for each
 * password field. The caller sets IsUsingPassword and CurrentPasswordVisibility before showing the
 * dialog, and those two values decide which of the rules apply.
 */
using System.Linq.Expressions;
using System.Windows;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Components.Help;
using CameraCompanion.Controls;
using Services.Components.Password;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public class AdminAccountDialogViewModel : HelpEnabledDialogViewModelBase, IAdminAccountDialogViewModel
    {
        private readonly IPasswordService passwordService;
        
        public AdminAccountDialogViewModel(IPasswordService passwordService, IHelpService helpService)
            : base(HelpId.AdminAccountDialog, helpService)
        {
            this.passwordService = passwordService;
            RegisterValidators();
        }

        public bool IsUsingPassword
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string CurrentPassword
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string Password
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                // Raises notifications for all properties, not only Password: the confirmation
                // rule reads Password through a lambda, so its outcome can change when only
                // Password changes.
                NotifyAllPropertiesChanged();
            }
        }

        public string ConfirmPassword
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public Visibility CurrentPasswordVisibility
        {
            get { return Get<Visibility>(); }
            set { Set(value); }
        }

        private void RegisterValidators()
        {
            // The current password is checked only while its field is visible. The delegate reads
            // the service password at each validation, so the check uses the live value.
            RegisterValidators(
                () => CurrentPassword,
                () => CurrentPasswordVisibility == Visibility.Visible,
                new CurrentPasswordValidationRule(() => passwordService.Password));

            // Passing true lets the new password equal the service password, so the admin-password
            // comparison is skipped. The service password is read once, when the rule is built.
            RegisterValidators(
                () => Password,
                () => IsUsingPassword,
                new PasswordValidationRule(true, passwordService.Password));

            // Like the new-password rule, this applies only while IsUsingPassword is true.
            RegisterValidators(
                () => ConfirmPassword,
                () => IsUsingPassword,
                new EqualPasswordValidationRule(() => Password));
        }
    }
}
