/*
 * Checks WPF binding input as an integer within an inclusive range, and fails when the value is
 * null, unparsable or out of bounds, using a message built from both bounds.
 */
using CameraCompanion.Properties;
using System;
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Customize
{
    internal class RangeValidator : ValidationRule
    {
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public string ErrorMessage
        {
            get { return Resources.RangeValidation_ErrorMessage.FormatUI(MinValue, MaxValue); }
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            int intValue;
            if (value == null || !Int32.TryParse(value.ToString(), out intValue))
            {
                return new ValidationResult(false, ErrorMessage);
            }

            // Both bounds are inclusive: with MinValue 1 and MaxValue 10, the values 1 and 10
            // pass, while 0 and 11 fail.
            if (intValue < MinValue || intValue > MaxValue)
            {
                return new ValidationResult(false, ErrorMessage);
            }

            return new ValidationResult(true, null);
        }
    }
}
