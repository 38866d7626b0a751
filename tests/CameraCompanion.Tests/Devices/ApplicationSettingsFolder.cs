/*
 * Gives tests an application settings file in a temporary folder of their own. The constructor
 * builds the settings repository and service over that folder, Write stores a value for a setting
 * and binds the setting to the same service, and Dispose deletes the folder together with the file
 * in it.
 */
using System;
using System.IO;
using CameraCompanion.Settings;
using CameraCompanion.Settings.Private;
using Common.Settings;
using Common.Settings.Private;

namespace CameraCompanion.Tests.Devices
{
    /// <summary>
    /// Application settings written to and read from the settings file of a folder of its own, as an administrator
    /// sets them in the program's application settings file.
    /// </summary>
    internal sealed class ApplicationSettingsFolder : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-devices-" + Guid.NewGuid().ToString("N"));
        private readonly SettingsService settingsService;

        public ApplicationSettingsFolder()
        {
            // The folder is created up front, before any setting is written into it.
            Directory.CreateDirectory(folder);
            var repository = new ApplicationSettingsRepository(
                new ApplicationSettingsFileHandler(new DataPath(folder), new ApplicationSettingsFileName()),
                new SettingsSerializer(),
                new SettingsUpgradeService(),
                new SettingsVersion());
            settingsService = new SettingsService(repository, null, null, null);
        }

        public TSetting Write<TSetting, T>(TSetting setting, T value) where TSetting : IReadSetting<T>
        {
            // Binding the setting first means that components given the returned setting read this
            // folder's file.
            setting.SetSettingsService(settingsService);
            settingsService.WriteSetting(setting, value);
            return setting;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Registered only as the application-wide data path.
        /// </summary>
        private class DataPath : ProductSetting<string>, IApplicationDataPath
        {
            public DataPath(string value) : base(value)
            {
            }
        }
    }
}
