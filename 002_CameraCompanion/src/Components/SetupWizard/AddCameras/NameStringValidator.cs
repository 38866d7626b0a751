/*
 * Validates camera names in the add-cameras step, both as a WPF ValidationRule and through
 * IValidationRule. Both paths reject the same inputs and report the same resource message.
 */
namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System.Globalization;
    using System.Windows.Controls;
    using Telvonex.UI.Mvvm.Validation;

    /// <summary>
    /// Validator for camera Name string, specified for the Add Cameras Setup Wizard step.
    /// </summary>
    public class NameStringValidator : ValidationRule, IValidationRule
    {
        private const string IllegalChar = ";";

        /// <inheritdoc />
        public string ErrorMessage
        {
            get { return Properties.Resources.AddCamera_InvalidName; }
        }

        /// <inheritdoc />
        public bool Validate(object value)
        {
            // A non-string value becomes null through the as cast and is rejected; "  " fails as
            // whitespace, and "Cam;1" fails on the semicolon.
            var stringToEvaluate = value as string;
            return !string.IsNullOrWhiteSpace(stringToEvaluate) && !stringToEvaluate.Contains(IllegalChar);
        }

        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var name = value as string;
            // Same rule as the method above; the culture argument is ignored.
            if (string.IsNullOrWhiteSpace(name) || name.Contains(IllegalChar))
            {
                return new ValidationResult(false, Properties.Resources.AddCamera_InvalidName);
            }

            // A valid result carries no error content.
            return new ValidationResult(true, null);
        }
    }
}
