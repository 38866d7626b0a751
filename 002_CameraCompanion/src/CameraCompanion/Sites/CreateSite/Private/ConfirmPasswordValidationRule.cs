/*
 * Validation rule that checks a confirmation field against a password supplied by a delegate. The
 * comparison is exact, case-sensitive and ordinal.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.CreateSite.Private
{
    class ConfirmPasswordValidationRule : IValidationRule
    {
        /// <summary>
        /// Called at every validation, so the rule always compares against the password's current
        /// value rather than a copy taken at construction.
        /// </summary>
        private readonly Func<string> expectedPassword;

        public ConfirmPasswordValidationRule(Func<string> expectedPassword)
        {
            Parameter.RequiresNotNull(expectedPassword, nameof(expectedPassword));
            this.expectedPassword = expectedPassword;
        }

        public string ErrorMessage => Resources.CreateSite_InvalidPassword;

        public bool Validate(object value)
        {
            // Ordinal comparison: "Secret" and "secret" fail. Two nulls compare as equal and pass.
            return string.Equals((string)value, expectedPassword(), StringComparison.Ordinal);
        }
    }
}
