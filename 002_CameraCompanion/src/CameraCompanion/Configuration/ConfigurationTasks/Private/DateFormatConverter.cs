using System;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    /// <summary>
    /// Converts date format tokens in both directions using one shared table of token pairs.
    /// </summary>
    class DateFormatConverter : IDateFormatConverter
    {
        /// <summary>
        /// Each pair maps a standard token to a camera token. Tokens not in the table pass through
        /// untouched, so "YYYY/MM/DD HH" becomes "%Y/%m/%d HH".
        /// </summary>
        private static readonly Tuple<string, string>[] DateFormatReplacements = new Tuple<string, string>[]{
            new Tuple<string, string>("YYYY", "%Y"),
            new Tuple<string, string>("MM", "%m"),
            new Tuple<string, string>("DD", "%d")
        };

        /// <summary>
        /// Converts a date format in standard format to camera format
        /// </summary>
        /// <param name="dateFormat"> date format in standard format e.g. "YYYY-MM-DD" </param>
        /// <returns> date format in camera format e.g. "%Y-%m-%d" </returns>
        public string ToCameraFormat(string dateFormat)
        {
            // Replace is ordinal and case-sensitive, so "yyyy" or "mm" are left as they are. A
            // null format throws here.
            foreach (var dateFormatReplacement in DateFormatReplacements)
            {
                dateFormat = dateFormat.Replace(dateFormatReplacement.Item1, dateFormatReplacement.Item2);
            }
            return dateFormat;
        }

        /// <summary>
        /// Converts a date format in camera format to standard format
        /// </summary>
        /// <param name="dateFormat"> date format in camera format e.g. "%Y-%m-%d" </param>
        /// <returns> date format in standard format e.g. "YYYY-MM-DD" </returns>
        public string FromCameraFormat(string dateFormat)
        {
            foreach (var dateFormatReplacement in DateFormatReplacements)
            {
                dateFormat = dateFormat.Replace(dateFormatReplacement.Item2, dateFormatReplacement.Item1);
            }
            return dateFormat;
        }

    }
}
