/*
 * Supplies the view models and validation rules behind the digital signature choice in recording
 * export. The control view model passes one flag straight through to an injected option object and
 * keeps no state of its own. The dialog view model holds Password and ConfirmPassword. It
 * registers an empty-password rule on the first field and a match rule on the second. It also
 * clears or restores both fields when the sign-with-password choice is switched. The match rule
 * reads Password through a delegate at each check, so it compares against the current value.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using Common.Help;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Export.DigitalSignature.Private
{
    internal class DigitalSignatureControlViewModel : ViewModelBase
    {
        private readonly IShowDigitalSignatureOptions showDigitalSignatureOptions;

        public DigitalSignatureControlViewModel(IShowDigitalSignatureOptions showDigitalSignatureOptions)
        {
            this.showDigitalSignatureOptions = showDigitalSignatureOptions;
        }

        /// <summary>
        /// Reads and writes go straight to the injected option's Value, so this property holds no
        /// copy that could drift from it.
        /// </summary>
        public bool ShowDigitalSignatureOptions
        {
            get
            {
                return showDigitalSignatureOptions.Value;
            }

            set
            {
                showDigitalSignatureOptions.Value = value;
            }
        }
    }

    internal class EmptyPasswordValidationRule : IValidationRule
    {
        public string ErrorMessage
        {
            get
            {
                return Resources.EmptyPasswordValidationRule_ErrorMessage;
            }
        }

        /// <summary>
        /// Null, any non-string value and whitespace-only strings all fail; for example "  " fails
        /// while " a" passes.
        /// </summary>
        public bool Validate(object value)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }
    }

    internal class ConfirmPasswordValidationRule : IValidationRule
    {
        /// <summary>
        /// Invoked on every Validate call rather than captured once, so the rule follows later
        /// changes to the source password.
        /// </summary>
        private readonly Func<string> expectedPassword;

        public ConfirmPasswordValidationRule(Func<string> expectedPassword)
            : this(expectedPassword, Resources.PasswordValidationRule_ConfirmError)
        {
        }

        public ConfirmPasswordValidationRule(Func<string> expectedPassword, string errorMessage)
        {
            Parameter.RequiresNotNull(expectedPassword, "expectedPassword");
            Parameter.RequiresNotNull(errorMessage, "errorMessage");

            this.expectedPassword = expectedPassword;
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            // Ordinal comparison is case-sensitive, so "Abc" against "abc" fails; a non-string
            // value becomes null, which matches only when the expected password is also null.
            return string.Equals(value as string, expectedPassword.Invoke(), StringComparison.Ordinal);
        }
    }

    internal class DigitalSignatureDialogViewModel : HelpEnabledDialogViewModelBase, IDigitalSignatureDialogViewModel
    {
        private string oldPassword;
        private string oldConfirmPassword;

        public DigitalSignatureDialogViewModel(IHelpService helpService) : base(HelpId.DigitalSignatureDialog, helpService)
        {
            // Set before RegisterValidators; no backup exists yet, so the restore branch changes
            // nothing here.
            IsSignWithPasswordSelected = true;
            RegisterValidators();
        }

        public string Password
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
                // Notifies every property rather than just this one, since the confirm rule on
                // ConfirmPassword depends on Password's value.
                NotifyAllPropertiesChanged();
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsSignWithPasswordSelected
        {
            get
            {
                return Get<bool>();
            }

            set
            {
                Set(value);
                                
                // Turning the option off stashes both fields and then empties them; turning it on
                // restores only non-whitespace backups, so a second off in a row replaces the
                // backup with the emptied values.
                if (value == false) // Back up passwords
                {
                    oldPassword = Password;
                    oldConfirmPassword = ConfirmPassword;
                    Password = string.Empty;
                    ConfirmPassword = string.Empty;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(oldPassword))
                    {
                        Password = oldPassword;
                    }
                    if (!string.IsNullOrWhiteSpace(oldConfirmPassword))
                    {
                        ConfirmPassword = oldConfirmPassword;
                    }
                }
            }
        }

        /// <summary>
        /// Both rules are paired with the IsSignWithPasswordSelected getter as their second
        /// argument.
        /// </summary>
        private void RegisterValidators()
        {
            RegisterValidators(() => Password, () => IsSignWithPasswordSelected, new EmptyPasswordValidationRule());
            RegisterValidators(
                () => ConfirmPassword, 
                () => IsSignWithPasswordSelected, 
                new ConfirmPasswordValidationRule(() => Password));
        }
    }
}
