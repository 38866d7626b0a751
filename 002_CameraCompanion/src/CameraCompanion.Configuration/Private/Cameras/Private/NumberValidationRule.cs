/*
 * Validation rule that accepts a value only when its string form parses as an int within an
 * inclusive minimum and maximum; the error message states both limits.
 */
using System.Globalization;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    internal class NumberValidationRule : IValidationRule
    {
        private readonly int minValue;
        private readonly int maxValue;

        public NumberValidationRule(int minValue, int maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }


        public string ErrorMessage
        {
            get { return string.Format(CultureInfo.CurrentCulture, Resources.NumberValidationRule_ErrorMessage, minValue, maxValue); }
        }

        public bool Validate(object value)
        {
            int parsedValue;

            // Null fails; with limits 1 and 10, "10" passes, while "10.5", "11" and "" fail.
            return value != null &&
                   int.TryParse(value.ToString(), out parsedValue) &&
                   parsedValue >= minValue &&
                   parsedValue <= maxValue;
        }
    }
}
