/*
 * Decides which typed times the go-to-time dialog accepts, using twelve patterns parsed in the
 * current culture. They cover 12- and 24-hour clocks, with or without seconds, and the AM/PM
 * designator before or after. The error message shows a fixed sample time in the culture's short
 * and long time formats as examples of valid input.
 */
namespace CameraCompanion.Recordings.Timeline.Private.GoToTime.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Telvonex.UI.Mvvm.Validation;

    internal class GoToTimeValidationRule : IValidationRule
    {
        private readonly List<string> supportedFormats;

        /// <summary>
        /// Sample value used only to render the example times in ErrorMessage.
        /// </summary>
        private readonly DateTime dateTime;

        public GoToTimeValidationRule()
        {
            this.supportedFormats = new List<string>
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

            this.dateTime = new DateTime(2011, 5, 16, 6, 24, 15);
        }

        public IEnumerable<string> SupportedFormats
        {
            get
            {
                return this.supportedFormats;
            }
        }

        public string ErrorMessage
        {
            get
            {
                string longTimeString = this.dateTime.ToLongTimeString();
                string shortTimeString = this.dateTime.ToShortTimeString();

                return string.Format(CultureInfo.CurrentCulture, Properties.Resources.JumpToTimeValidationError, shortTimeString, longTimeString);
            }
        }

        public bool Validate(object value)
        {
            DateTime result;
            // Text matching none of the patterns, including null or empty text, fails; a value
            // that is not a string throws on the cast.
            return DateTime.TryParseExact((string)value, this.supportedFormats.ToArray(), CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out result);
        }
    }
}
