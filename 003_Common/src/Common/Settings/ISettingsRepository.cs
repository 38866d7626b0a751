/*
 * Contract for a settings store with a Description, typed reads that take a default, typed writes,
 * and Load, Save and Reset calls.
 */
namespace Common.Settings
{
    public interface ISettingsRepository
    {
        string Description { get; }

        T ReadSetting<T>(string settingName, T defaultValue);

        void WriteSetting<T>(string settingName, T settingsValue);

        void Load();

        void Save();

        void Reset();
    }
}
