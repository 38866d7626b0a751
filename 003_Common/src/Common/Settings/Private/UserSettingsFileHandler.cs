/*
 * Binds the current user's application data directory and the user settings file name to the
 * shared file handling.
 */
namespace Common.Settings.Private
{
    internal class UserSettingsFileHandler : SettingsFileHandler, IUserSettingsFileHandler
    {
        public UserSettingsFileHandler(ICurrentUserApplicationDataPath directoryPath, IUserSettingsFileName fileName)
            : base(directoryPath, fileName)
        {
        }
    }
}
