/*
 * Accepts a feedback message only when the value is a string with at least one non-whitespace
 * character; null, non-string values, empty and whitespace-only strings fail.
 */
using Telvonex.UI.Mvvm.Validation;

namespace CameraCompanion.Components.Feedback.Private
{
    /// <summary>
    /// Validation rule for feedback messages.
    /// </summary>
    internal class FeedbackValidator : IValidationRule
    {
        public string ErrorMessage => Properties.Resources.FeedbackValidator_ErrorMessage;

        public bool Validate(object value)
        {
            if (value is string message)
            {
                return !string.IsNullOrWhiteSpace(message);
            }

            return false;
        }
    }
}
