using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Validator which checks that a string value not is a null or whitespace string.
    /// </summary>
    internal class NullOrWhiteSpaceStringValidator : IValidationRule
    {
        /// <summary>
        /// Gets the error message from the validator.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // Read from resources on each access.
                return Resources.AddCamera_InvalidName;
            }
        }

        /// <summary>
        /// Validates an object by checking that the string value is not null or whitespace.
        /// </summary>
        /// <param name="value">The value as an object to validate.</param>
        /// <returns>True if the <paramref name="value"/> is valid, otherwise false.</returns>
        public bool Validate(object value)
        {
            // Values that are not strings, such as the int 5, become null through the "as" cast
            // and fail, just like null, "" and "   ".
            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
