using System;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;
using System.Security;


namespace CameraCompanion.Sites.Access.User.Private
{
    /// <summary>
    /// Validates the current password.
    /// </summary>
    internal class CurrentPasswordValidationRule : IValidationRule
    {
        private readonly Func<string> currentPassword;

        /// <summary>
        /// Initializes an instance of the <see cref="CurrentPasswordValidationRule"/> class.
        /// </summary>
        /// <param name="currentPassword">The the current password.</param>
        public CurrentPasswordValidationRule(Func<string> currentPassword)
        {
            // Held as a delegate so each validation compares against the password as it is at that
            // moment.
            this.currentPassword = currentPassword;
        }

        /// <inheritdoc />
        public bool Validate(object value)
        {
            var currentPassword = value as string;
            // Null, non-string and whitespace-only input always fails. The comparison is ordinal,
            // so case matters.
            if (string.IsNullOrWhiteSpace(currentPassword) || currentPassword != this.currentPassword())
            {
                // The message is set only on failure and is not cleared by a later success.
                this.ErrorMessage = Resources.PasswordValidationRule_Incorrect;
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public string ErrorMessage { get; private set; }
    }
}
