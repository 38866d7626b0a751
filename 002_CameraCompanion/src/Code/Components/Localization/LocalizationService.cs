/*
 * Works out the UI language code from the subdirectories of the entry assembly's folder. The first
 * directory name that CultureInfo accepts decides the language, and "en" is used when none is
 * accepted. IsDefaultLanguageCodeUsed compares that result with the default. Both dependencies
 * must be non-null when the service is constructed.
 */
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Core.Components.Settings;
using System;
using System.Globalization;
using System.Linq;

namespace CameraCompanion.Components.Localization
{
    public class LocalizationService : ILocalizationService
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

        public bool IsDefaultLanguageCodeUsed()
        {
            return GetCurrentLanguageCode() == DefaultLanguageCode;
        }

        public string GetCurrentLanguageCode()
        {
            // The folder is enumerated again on every call because nothing is cached, so
            // IsDefaultLanguageCodeUsed rescans it too.
            var directoryNames = directoryHelper.EnumerateDirectories(entryAssemblyPath.Value).ToList();
            if (directoryNames.Any())
            {
                foreach (var directoryName in directoryNames)
                {
                    try
                    {
                        var cultureInfo = new CultureInfo(directoryName);
                        // Returns the canonical culture name, so a folder named "de-de" yields
                        // "de-DE".
                        return cultureInfo.Name;
                    }
                    catch (ArgumentException)
                    {
                        // A rejected name is logged and skipped, and the loop tries the next
                        // directory.
                        Log.Warn("Invalid folder name: {0}", directoryName);
                    }
                }
            }
            // This is reached when there are no directories or when no directory name parsed as a
            // culture.
            return DefaultLanguageCode;
        }
    }
}
