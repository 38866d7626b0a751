/*
 * Validation rule that accepts any non-null value; for null it reports an error message taken from
 * the localised resources.
 */
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Feedback.Private
{
    internal class FeedbackCategoryValidator : IValidationRule
    {
        public string ErrorMessage
        {
            get { return Resources.FeedbackCategoryValidator_ErrorMessage; }
        }

        public bool Validate(object value)
        {
            return value != null;
        }
    }
}
