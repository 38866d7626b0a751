/*
 * A plain settings repository labelled "ApplicationSettings". The label is written as the
 * description attribute when the document is reset, and it is passed to the upgrade service when a
 * file is loaded.
 */
namespace Common.Settings.Private
{
    internal class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository
    {
        public const string SettingsDescription = "ApplicationSettings";

        public ApplicationSettingsRepository(
            IApplicationSettingsFileHandler settingsFileHandler,
            ISettingsSerializer settingsSerializer,
            ISettingsUpgradeService settingsUpgradeService,
            ISettingsVersion settingsVersion)
            : base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion)
        {
            this.Description = SettingsDescription;
        }
    }
}
