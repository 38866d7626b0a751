using System;
using System.Globalization;
namespace Common.Localization
{

    using Telvonex.Core.Logging;

    /// <summary>
    /// Helper class for handling language codes, see http://msdn.microsoft.com/en-us/library/ms533052(v=vs.85).aspx
    /// </summary>
    public static class LanguageCodeHelper
    {
        private const string FiveLetterPattern = "{0}_{1}"; // a-zA-Z_a-zA-Z
        private const string DefaultLanguageCode = "en_US";

        /// <summary>
        /// Gets a five-letter language code (e.g. en_US) useful for e.g. site descriptions
        /// </summary>
        /// <param name="language">The language as returned by GetCurrentLanguageCode</param>
        /// <returns>A five-letter language code</returns>
        public static string GetFiveLetterLanguageCode(string language)
        {
            try
            {
                // CreateSpecificCulture turns a neutral name into a specific one, which RegionInfo
                // needs. For example, "de" gives culture de-DE and the result "de_DE".
                var culture = CultureInfo.CreateSpecificCulture(language);
                var region = new RegionInfo(culture.CompareInfo.LCID);

                return string.Format(CultureInfo.InvariantCulture, FiveLetterPattern, culture.TwoLetterISOLanguageName, region.TwoLetterISORegionName);
            }
            catch (ArgumentException exception)
            {
                Log.Warn("Invalid language name: {0}", exception);
            }

            return DefaultLanguageCode;
        }
    }
}
