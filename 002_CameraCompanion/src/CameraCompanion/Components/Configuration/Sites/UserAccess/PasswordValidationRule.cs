/*
 * Validation rule for a new password. It checks the value in a fixed order and stops at the first
 * failure, recording that failure's message. A value must be non-blank, must not match the admin
 * password when that is disallowed, must not match the default password, and may contain only
 * ASCII letters and digits.
 */
using System.Text.RegularExpressions;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public class PasswordValidationRule : IValidationRule
    {
        /// <summary>
        /// The pattern needs at least one character, and every character must be A-Z, a-z or 0-9. A
        /// space, an accented letter or a symbol fails.
        /// </summary>
        private const string ValidCharactersRegex = "^[a-zA-Z0-9]+$";

        private readonly bool allowAdminPassword;
        private readonly string adminPassword;

        public PasswordValidationRule(bool allowAdminPassword, string adminPassword)
        {
            this.allowAdminPassword = allowAdminPassword;
            this.adminPassword = adminPassword;
        }

        /// <summary>
        /// This is set only when a check fails, so read it only after Validate returns false.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            var enteredPassword = value as string;

            if (string.IsNullOrWhiteSpace(enteredPassword))
            {
                ErrorMessage = Resources.EmptyPassword_ErrorMessage;
                return false;
            }

            if (!allowAdminPassword && enteredPassword == adminPassword)
            {
                ErrorMessage = Resources.PasswordSameAsAdmin_ErrorMessage;
                return false;
            }

            // This check runs even when the admin-password check is turned off.
            if (enteredPassword == DefaultCredentials.DefaultTelvonexPassword)
            {
                ErrorMessage = Resources.PasswordSameAsDefault_ErrorMessage;
                return false;
            }

            if (!Regex.IsMatch(enteredPassword, ValidCharactersRegex))
            {
                ErrorMessage = Resources.PasswordValidCharacters_ErrorMessage;
                return false;
            }

            return true;
        }
    }
}
