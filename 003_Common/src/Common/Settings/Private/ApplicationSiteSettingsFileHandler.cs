/*
 * Binds the application data directory and the application site settings file name to the shared
 * file handling.
 */
namespace Common.Settings.Private
{
    internal class ApplicationSiteSettingsFileHandler : SettingsFileHandler, IApplicationSiteSettingsFileHandler
    {
        public ApplicationSiteSettingsFileHandler(IApplicationDataPath directoryPath, IApplicationSiteSettingsFileName fileName)
            : base(directoryPath, fileName)
        {
        }
    }
}
