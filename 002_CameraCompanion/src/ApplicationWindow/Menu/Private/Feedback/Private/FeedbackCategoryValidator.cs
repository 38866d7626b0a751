/*
 * Validation rule that passes any non-null value and otherwise reports a localized error message;
 * the feedback dialog applies it to the selected category.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    using Telvonex.UI.Mvvm.Validation;
    using Properties;

    sealed class FeedbackCategoryValidator : IValidationRule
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
