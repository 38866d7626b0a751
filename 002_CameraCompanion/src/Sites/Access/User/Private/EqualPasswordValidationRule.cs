using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;
using System.Security;


namespace CameraCompanion.Sites.Access.User.Private
{
    /// <summary>
    /// Validates that entered and confirmed password are equal.
    /// </summary>
    internal class EqualPasswordValidationRule : IValidationRule
    {
        private readonly Func<string> enteredPassword;

        /// <summary>
        /// Initializes an instance of the <see cref="EqualPasswordValidationRule"/> class.
        /// </summary>
        /// <param name="enteredPassword">The entered password.</param>
        /// <exception cref="ArgumentNullException" />
        public EqualPasswordValidationRule(Func<string> enteredPassword)
        {
            // Called on every validation, so the check follows the latest entered password.
            Parameter.RequiresNotNull(enteredPassword);
            this.enteredPassword = enteredPassword;
        }

        /// <inheritdoc />
        public string ErrorMessage { get; private set; }

        /// <inheritdoc />
        public bool Validate(object value)
        {
            var confirmedPassword = value as string;
            // When no password is entered, any confirmation passes, even a non-empty one.
            if (!string.IsNullOrWhiteSpace(this.enteredPassword()))
            {
                // This is an ordinal, case-sensitive comparison. A null or non-string confirmation
                // fails whenever a password is entered.
                if (this.enteredPassword() != confirmedPassword)
                {
                    this.ErrorMessage = Resources.PasswordsDoNoMatch;
                    return false;
                }
            }

            return true;
        }
    }
}
