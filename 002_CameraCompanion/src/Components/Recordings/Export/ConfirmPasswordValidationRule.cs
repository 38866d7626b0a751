using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm.Validation;

namespace CameraCompanion.Components.Recordings.Export
{
    /// <summary>
    /// This validation rule will make sure that the validated value is the same as
    /// specified when creating the rule.
    /// </summary>
    internal class ConfirmPasswordValidationRule : IValidationRule
    {
        /// <summary>
        /// Kept as a delegate so the password is read at validation time, and changes made after
        /// the rule was created are seen.
        /// </summary>
        private readonly Func<string> expectedPassword;

        public ConfirmPasswordValidationRule(Func<string> expectedPassword)
            : this(expectedPassword, Properties.Resources.PasswordValidationRule_ConfirmError)
        {
        }

        public ConfirmPasswordValidationRule(Func<string> expectedPassword, string errorMessage)
        {
            Parameter.RequiresNotNull(expectedPassword);
            Parameter.RequiresNotNull(errorMessage);
            this.expectedPassword = expectedPassword;

            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            // A non-string value becomes null and matches only a null expected password; the
            // ordinal comparison requires an exact, case-sensitive match.
            var clearPassword = value as string;

            // We need to verify that the input is identical to that of the password
            return string.Equals(clearPassword, expectedPassword(), StringComparison.Ordinal);
        }
    }
}
