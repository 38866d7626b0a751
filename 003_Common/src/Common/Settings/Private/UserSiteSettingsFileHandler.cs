/*
 * Binds the current user's application data directory and the user site settings file name to the
 * shared file handling.
 */
namespace Common.Settings.Private
{
    internal class UserSiteSettingsFileHandler : SettingsFileHandler, IUserSiteSettingsFileHandler
    {
        public UserSiteSettingsFileHandler(ICurrentUserApplicationDataPath directoryPath, IUserSiteSettingsFileName fileName)
            : base(directoryPath, fileName)
        {
        }
    }
}
