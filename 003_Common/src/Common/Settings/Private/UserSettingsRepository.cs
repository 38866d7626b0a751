/*
 * A plain settings repository labelled "UserSettings". The label becomes the description attribute
 * on reset and is passed to the upgrade service when a file is loaded.
 */
namespace Common.Settings.Private
{
    internal class UserSettingsRepository : SettingsRepository, IUserSettingsRepository
    {
        public const string SettingsDescription = "UserSettings";

        public UserSettingsRepository(
            IUserSettingsFileHandler settingsFileHandler,
            ISettingsSerializer settingsSerializer,
            ISettingsUpgradeService settingsUpgradeService,
            ISettingsVersion settingsVersion)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion)
        {
            this.Description = SettingsDescription;
        }
    }
}
