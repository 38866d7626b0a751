using System.Linq.Expressions;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Components.Help;
using CameraCompanion.Controls;
using CameraCompanion.Properties;
using Services.Components.Password;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    /// <summary>
    /// Dialog state for enabling or editing an operator or viewer account. The title and
    /// information text are fixed at construction from the account type and the editing flag.
    /// </summary>
    public class AccountDialogViewModel : HelpEnabledDialogViewModelBase, IAccountDialogViewModel
    {
        private readonly IPasswordService passwordService;
        private readonly AccountType accountType;
        private readonly bool isEditing;

        public AccountDialogViewModel(IPasswordService passwordService, IHelpService helpService, AccountType accountType, bool isEditing)
            : base(HelpId.AccountDialog, helpService)
        {
            this.passwordService = passwordService;
            this.accountType = accountType;
            this.isEditing = isEditing;
            // New accounts start with a password and PTZ allowed. Edit overwrites both from the
            // existing account after construction.
            IsUsingPassword = true;
            CanUsePtz = true;
            // Only Operator and Viewer are handled, so any other account type makes construction
            // throw.
            SetTitle();
            SetInformation();
            RegisterValidators();
        }

        public string DialogTitle
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public string InformationText
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public AccountType AccountType
        {
            get { return accountType; }
        }

        public bool IsUsingPassword
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string Password
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                // Every property is re-raised so that bindings on ConfirmPassword refresh and its
                // equality check runs against the new Password.
                NotifyAllPropertiesChanged();
            }
        }

        public string ConfirmPassword
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool CanUsePtz
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        private void SetTitle()
        {
            switch (accountType)
            {
                case AccountType.Operator:
                    DialogTitle = isEditing ? Resources.UserAccess_EditOperatorTitle : Resources.UserAccess_EnableOperatorTitle;
                    break;
                case AccountType.Viewer:
                    DialogTitle = isEditing ? Resources.UserAccess_EditViewerTitle : Resources.UserAccess_EnableViewerTitle;
                    break;
                default:
                    throw Asserter.FailException(accountType.ToString());
            }
        }

        private void SetInformation()
        {
            switch (accountType)
            {
                case AccountType.Operator:
                    InformationText = Resources.UserAccess_OperatorInfo;
                    break;
                case AccountType.Viewer:
                    InformationText = Resources.UserAccess_ViewerInfo;
                    break;
                default:
                    throw Asserter.FailException(accountType.ToString());
            }
        }

        private void RegisterValidators()
        {
            // Both rules apply only while IsUsingPassword is true. passwordService.Password is
            // read once, here, and the account password may not equal it.
            RegisterValidators(
                () => Password,
                () => IsUsingPassword,
                new PasswordValidationRule(false, passwordService.Password));

            RegisterValidators(
                () => ConfirmPassword,
                () => IsUsingPassword,
                new EqualPasswordValidationRule(() => Password));
        }
    }
}
