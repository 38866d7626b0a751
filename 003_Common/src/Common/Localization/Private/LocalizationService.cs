/*
 * Derives the language code from the application folder: the first subdirectory whose name is a
 * predefined culture name wins, otherwise "en".
 */
using System;
using System.Linq;
namespace Common.Localization.Private
{

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using Common.Settings;

    internal class LocalizationService : ILocalizationService
    {
        private const string DefaultLanguageCode = "en";
        private readonly IEntryAssemblyPath entryAssemblyPath;
        private readonly IDirectoryHelper directoryHelper;

        public LocalizationService(IDirectoryHelper directoryHelper, IEntryAssemblyPath entryAssemblyPath)
        {
            Parameter.RequiresNotNull(directoryHelper, "directoryHelper");
            Parameter.RequiresNotNull(entryAssemblyPath, "entryAssemblyPath");

            this.directoryHelper = directoryHelper;
            this.entryAssemblyPath = entryAssemblyPath;
        }

        public string GetCurrentLanguageCode()
        {
            var languageDirectories = this.directoryHelper.EnumerateDirectories(this.entryAssemblyPath.Value).ToList();

            if (languageDirectories.Any())
            {
                foreach (var languageDirectory in languageDirectories)
                {
                    try
                    {
                        // With predefinedOnly set, names that are not known cultures throw. For
                        // folders _common_resources and de-DE, the first is logged and skipped and
                        // de-DE is returned. Which valid folder comes first depends on enumeration
                        // order.
                        var culture = global::System.Globalization.CultureInfo.GetCultureInfo(languageDirectory, true);
                        return culture.Name;
                    }
                    catch (ArgumentException)
                    {
                        Log.Warn("Invalid folder name: {0}", languageDirectory);
                    }
                }
            }

            // Reached when the folder has no subdirectories or none of them names a culture.
            return LocalizationService.DefaultLanguageCode;
        }
    }
}
