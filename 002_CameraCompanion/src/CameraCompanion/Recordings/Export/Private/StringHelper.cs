/*
 * Adds string extension methods that append a space or three dots, or wrap text in parentheses.
 */
using Telvonex.Core;

namespace CameraCompanion.Recordings.Export.Private
{
    internal static class StringHelper
    {
        private const string Ellipsis = "...";
        private const char Space = ' ';
        private const char LeftParenthesis = '(';
        private const char RightParenthesis = ')';

        public static string AddSpaceSuffix(this string source)
        {
            return source + Space;
        }

        public static string AddEllipsisSuffix(this string source)
        {
            return source + Ellipsis;
        }

        /// <summary>
        /// A null source is treated as empty by the concatenation, giving "()"; "Export" gives
        /// "(Export)".
        /// </summary>
        public static string EncloseInParentheses(this string source)
        {
            return LeftParenthesis + source + RightParenthesis;
        }
    }
}
