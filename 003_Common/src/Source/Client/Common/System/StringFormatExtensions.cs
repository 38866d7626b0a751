/*
 * FormatInvariant formats with the invariant culture; FormatUI uses the current culture and first
 * unescapes regex-style escapes such as \n in the format string.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace System
{
    public static class StringFormatExtensions
    {
        public static string FormatInvariant(this string source, params object[] values)
        {
            return string.Format(CultureInfo.InvariantCulture, source, values);
        }

        public static string FormatUI(this string source, params object[] values)
        {
            return string.Format(CultureInfo.CurrentCulture, Regex.Unescape(source), values);
        }      
    }
}
