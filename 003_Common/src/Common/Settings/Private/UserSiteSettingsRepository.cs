/*
 * A grouped settings repository labelled "UserSiteSettings". Its starting group comes from the
 * current settings group setting, which is read once at construction.
 */
namespace Common.Settings.Private
{
    internal class UserSiteSettingsRepository : GroupedSettingsRepository, IUserSiteSettingsRepository
    {
        public const string SettingsDescription = "UserSiteSettings";

        /// <summary>
        /// With Guid.Empty as the id, no group element is ever created, so writes log an error
        /// unless the file already holds such a group.
        /// </summary>
        public UserSiteSettingsRepository(IUserSiteSettingsFileHandler settingsFileHandler, ISettingsSerializer settingsSerializer, ISettingsUpgradeService settingsUpgradeService, ISettingsVersion settingsVersion, ICurrentSettingsGroupSetting currentSettingsGroupSetting)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion, currentSettingsGroupSetting.Value.Name, currentSettingsGroupSetting.Value.Id)
        {
            this.Description = SettingsDescription;
        }
    }
}
