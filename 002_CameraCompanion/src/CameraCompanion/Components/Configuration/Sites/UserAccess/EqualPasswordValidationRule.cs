/*
 * Validation rule for a confirmation field: the confirmation must equal the password returned by a
 * delegate. The delegate is read on every check, so the rule follows later edits to the first
 * field.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public class EqualPasswordValidationRule : IValidationRule
    {
        private readonly Func<string> enteredPassword;

        public EqualPasswordValidationRule(Func<string> enteredPassword)
        {
            Parameter.RequiresNotNull(enteredPassword);

            this.enteredPassword = enteredPassword;
        }

        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            var confirmedPassword = value as string;

            // A blank first password passes whatever the confirmation holds. For example, "" with
            // "x" is valid, while "abc" with "abd" fails.
            if (!string.IsNullOrWhiteSpace(enteredPassword()) &&
                enteredPassword() != confirmedPassword)
            {
                ErrorMessage = Resources.PasswordsDoNoMatch;
                return false;
            }

            return true;
        }
    }
}
