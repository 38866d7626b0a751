/*
 * Backs the digital signature dialog, holding a password, its confirmation, and the
 * IsSignWithPasswordSelected flag that toggles whether they apply. Turning the option off stashes
 * and blanks both fields, and turning it back on restores any stashed value that is not
 * whitespace. Validators for both fields are registered with that flag's accessor, and the
 * confirmation rule compares ordinally against the current Password.
 */
using System.Windows.Controls;
using CameraCompanion.Components.Help;
using CameraCompanion.Controls;

namespace CameraCompanion.Components.Recordings.Export
{
    public class DigitalSignatureDialogViewModel : HelpEnabledDialogViewModelBase, IDigitalSignatureDialogViewModel
    {
        public DigitalSignatureDialogViewModel(IHelpService helpService)
            : base(HelpId.DigitalSignatureDialog, helpService)
        {
            // Set before the validators are registered; oldPassword is still null at this point,
            // so nothing is restored.
            IsSignWithPasswordSelected = true;
            RegisterValidators();
        }

        public string Password
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                // Notifies all properties so the confirmation field, whose rule reads Password, is
                // refreshed when either value changes.
                NotifyAllPropertiesChanged();
            }
        }

        public string ConfirmPassword
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsSignWithPasswordSelected
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);

                // For example, with Password "abc", turning the option off stashes "abc" and
                // empties both fields, and turning it on brings "abc" back. A stash made only of
                // spaces is not restored, so the field stays empty.
                if (value == false)
                {
                    oldPassword = Password;
                    oldConfirmPassword = ConfirmPassword;

                    Password = string.Empty;
                    ConfirmPassword = string.Empty;
                }
                else
                {
                    // Restore passwords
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

        private void RegisterValidators()
        {
            RegisterValidators(() => Password,
                               () => IsSignWithPasswordSelected,
                               new EmptyPasswordValidationRule());

            RegisterValidators(() => ConfirmPassword,
                               () => IsSignWithPasswordSelected,
                               new ConfirmPasswordValidationRule(() => Password));
        }

        private string oldPassword;
        private string oldConfirmPassword;
    }
}
