using System.Linq.Expressions;
using Telvonex.Core;
using Telvonex.UI.Converters;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Controls;
using CameraCompanion.Framework;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// Validation of camera overlays.
    /// </summary>
    public class OverlayValidationRule : IValidationRule
    {
        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Validates the specified value against the rule.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is valid, otherwise false.</returns>
        public bool Validate(object value)
        {
            string stringValue = value as string;
            // Non-string values become null here and fail with the same message as empty or
            // whitespace text.
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                ErrorMessage = Resources.OverlayValidationRule_ErrorMessage;
                return false;
            }

            // Set before the Latin-1 check so it is already in place if the check fails. After a
            // pass, ErrorMessage still holds this text.
            ErrorMessage = Resources.OverlayValidationRule_UnsupportedCharacters;
            return Latin1Verifier.IsLatin1Compatible(stringValue);
        }
    }
}
