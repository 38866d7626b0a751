/*
 * Binds the application data directory and the application settings file name to the shared file
 * handling.
 */
namespace Common.Settings.Private
{
    internal class ApplicationSettingsFileHandler : SettingsFileHandler, IApplicationSettingsFileHandler
    {
        public ApplicationSettingsFileHandler(IApplicationDataPath directoryPath, IApplicationSettingsFileName fileName)
            : base(directoryPath, fileName)
        {
        }
    }
}
