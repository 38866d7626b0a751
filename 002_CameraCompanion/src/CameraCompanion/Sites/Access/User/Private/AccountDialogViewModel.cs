/*
 * Backs the dialog for enabling or editing an operator or viewer account. The constructor fixes
 * the account type and edit mode, picks the title and info text from resources, and registers the
 * password rules. An unknown account type makes construction throw. The caller reads
 * IsUsingPassword, Password and CanUsePtz after the dialog closes; Password and ConfirmPassword
 * are checked by the registered rules.
 */
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using Common.Help;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Components.Configuration.Sites.UserAccess;

namespace CameraCompanion.Sites.Access.User.Private
{
    internal class AccountDialogViewModel : HelpEnabledDialogViewModelBase, IAccountDialogViewModel
    {
        private readonly IPasswordService passwordService;
        private readonly AccountType accountType;
        private readonly bool isEditing;

        /// <summary>
        /// Defaults IsUsingPassword and CanUsePtz to true. A caller editing an existing account
        /// overwrites both after construction and before the dialog is shown.
        /// </summary>
        public AccountDialogViewModel(IPasswordService passwordService, IHelpService helpService, AccountType accountType, bool isEditing)
            : base(HelpId.AccountDialog, helpService)
        {
            this.passwordService = passwordService;
            this.accountType = accountType;
            this.isEditing = isEditing;
            IsUsingPassword = true;
            CanUsePtz = true;

            SetTitle();
            SetInformation();
            RegisterValidators();
        }

        public string DialogTitle
        {
            get => Get<string>();
            private set => Set(value);
        }

        public string InformationText
        {
            get => Get<string>();
            private set => Set(value);
        }

        public AccountType AccountType => accountType;

        public bool IsUsingPassword
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string Password
        {
            get => Get<string>();
            set
            {
                Set(value);
                // Change notification is raised for every property after Password changes, so
                // bindings on ConfirmPassword also refresh. The equality rule on ConfirmPassword
                // reads Password through a lambda when it runs, rather than holding a copy.
                NotifyAllPropertiesChanged();
            }
        }

        public string ConfirmPassword
        {
          get => Get<string>();
          set => Set(value);
        }

        public bool CanUsePtz
        {
            get => Get<bool>();
            set => Set(value);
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

        /// <summary>
        /// passwordService.Password is read once here, at construction, and handed to the rule, so
        /// later changes to the service value are not seen. Each rule is registered together with
        /// IsUsingPassword as a second selector.
        /// </summary>
        private void RegisterValidators()
        {
            RegisterValidators(() => Password, () => IsUsingPassword, new PasswordValidationRule(false, passwordService.Password));
            RegisterValidators(() => ConfirmPassword, () => IsUsingPassword, new EqualPasswordValidationRule(() => Password));
        }
    }
}
