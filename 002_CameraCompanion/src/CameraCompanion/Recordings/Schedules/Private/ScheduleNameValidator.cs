/*
 * Validation rule that passes only for a string with at least one non-whitespace character; null
 * and non-string values fail with the empty-name message.
 */
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;
using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.Recordings.Schedules.Private
{
    [ExcludeFromCodeCoverage]
    internal class ScheduleNameValidator : IValidationRule
    {
        public string ErrorMessage
        {
            get
            {
                return Resources.AddSchedule_EmptyName;
            }
        }

        public bool Validate(object value)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
