/*
 * Validation rule that accepts a value only when its string form parses as an int within
 * MinValue..MaxValue inclusive; both failure paths return the same message, built from the current
 * bounds.
 */
using CameraCompanion.Properties;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace CameraCompanion.Components.Configuration.Customize {
  public class RangeValidator : ValidationRule {
    public int MinValue { get; set; }
    public int MaxValue { get; set; }

    public string ErrorMessage { get { return Resources.RangeValidation_ErrorMessage.FormatUI(MinValue, MaxValue); } }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
      int number;
      // A null value, or text such as "12a", fails at this step.
      if(value == null || !int.TryParse(value.ToString(), out number)) {
        return new ValidationResult(false, ErrorMessage);
      }
      if(number < MinValue || number > MaxValue) {
        return new ValidationResult(false, ErrorMessage);
      }
      return new ValidationResult(true, null);
    }
  }
}
