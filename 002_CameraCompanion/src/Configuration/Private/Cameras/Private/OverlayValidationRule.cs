using System.Windows;

using Telvonex.UI.Mvvm.Validation;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    /// <summary>
    /// This rule checks that the string is not empty or whitespace and that it is
    /// Latin1-compatible.
    /// </summary>
    internal class OverlayValidationRule : IValidationRule
    {
        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            // Non-string values become null and fail the empty check.
            var overlayValue = value as string;

            if (string.IsNullOrWhiteSpace(overlayValue))
            {
                ErrorMessage = Properties.Resources.OverlayValidationRule_ErrorMessage;
                return false;
            }

            // Set before the Latin-1 check so it is ready if that fails; it also remains set after
            // success.
            ErrorMessage = Properties.Resources.OverlayValidationRule_UnsupportedCharacters;

            return Latin1Verifier.IsLatin1Compatible(overlayValue);
        }
    }
}
