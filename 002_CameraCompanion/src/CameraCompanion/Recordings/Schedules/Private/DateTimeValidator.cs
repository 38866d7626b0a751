/*
 * Accepts a value only if it is a non-empty string holding a time of day in one of six 12- or
 * 24-hour patterns, parsed with the current culture's AM/PM designators; otherwise it sets a
 * localized error message and returns false.
 */
using System;
using System.Globalization;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class  DateTimeValidator : IValidationRule
    {
        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            // Values that are not strings become null and fail the check.
            string time = value as string;
            // For example, "8:30 PM" matches "h:mm tt" and "20:30" matches "H:mm"; times with
            // seconds match none of these patterns.
            string[] formats = {
                                   "h:mm tt",
                                   "hh:mm tt",
                                   "H:mm",    
                                   "HH:mm",   
                                   "tt h:mm",   
                                   "tt hh:mm"
                               };
            DateTime validDate;

            if (!String.IsNullOrEmpty(time) &&
                DateTime.TryParseExact(time, formats, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out validDate))
            {
                return true;
            }

            this.ErrorMessage = Resources.AddSchedule_InvalidTimeFormat;
            return false;
        }
    }
}
