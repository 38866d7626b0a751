/*
 * Validation rule for the go-to-time input. It accepts 12-hour and 24-hour times, with or without
 * seconds, with the AM/PM designator before or after, using the current culture. Its error message
 * shows a fixed sample time in the culture's short and long forms as examples.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Recordings
{
    internal class GoToTimeValidationRule : IValidationRule
    {
        private readonly List<string> supportedFormats;
        /// <summary>
        /// Used only to render example times in ErrorMessage.
        /// </summary>
        private DateTime dateTime;

        public GoToTimeValidationRule()
        {
            supportedFormats = new List<string>
                               {
                                   "h:mm tt",
                                   "hh:mm tt",
                                   "H:mm",
                                   "HH:mm",
                                   "h:mm:ss tt",
                                   "hh:mm:ss tt",
                                   "H:mm:ss",
                                   "HH:mm:ss",
                                   "tt h:mm:ss",
                                   "tt hh:mm:ss",
                                   "tt h:mm",
                                   "tt hh:mm"
                               };
            dateTime = new DateTime(2011, 5, 16, 6, 24, 15);
        }

        public IEnumerable<string> SupportedFormats
        {
            get { return supportedFormats; }
        }

        public string ErrorMessage
        {
            get
            {
                string longTime = dateTime.ToLongTimeString();
                string shortTime = dateTime.ToShortTimeString();

                // Rebuilt on every read, so the examples follow the current culture.
                return string.Format(CultureInfo.CurrentCulture, Resources.JumpToTimeValidationError, shortTime, longTime);
            }
        }

        public bool Validate(object value)
        {
            // A non-string value throws on the cast. Null fails TryParseExact and returns false.
            string currentLanguageLongDate = (string)value;
            DateTime parsedTime;
            return DateTime.TryParseExact(currentLanguageLongDate, supportedFormats.ToArray(), CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out parsedTime);
        }
    }
}
