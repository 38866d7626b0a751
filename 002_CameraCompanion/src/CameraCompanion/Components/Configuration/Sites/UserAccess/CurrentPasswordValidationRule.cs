/*
 * Validation rule that accepts an entered current password only when it is non-blank and exactly
 * equals the string returned by a supplied delegate. Because it calls the delegate on every check,
 * it always compares against the latest value.
 */
using System;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public class CurrentPasswordValidationRule : IValidationRule
    {
        private readonly Func<string> currentPassword;

        public CurrentPasswordValidationRule(Func<string> currentPassword)
        {
            this.currentPassword = currentPassword;
        }

        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            var enteredCurrentPassword = value as string;

            // A non-string value becomes null and fails here. The comparison is ordinal and
            // case-sensitive, so "Abc" does not match "abc".
            if (string.IsNullOrWhiteSpace(enteredCurrentPassword) ||
                enteredCurrentPassword != currentPassword())
            {
                ErrorMessage = Resources.PasswordValidationRule_Incorrect;
                return false;
            }

            return true;
        }
    }
}
