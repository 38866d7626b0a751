/*
 * Checks that SettingsService writes each setting to the XML file of its scope, that a second
 * service over the same folder reads the values back, and that a setting of no known scope throws
 * on get and on set. CreateService wires the service by hand: the application repository is built
 * at once, the application-site, user and user-site repositories are built lazily, and all four
 * file handlers write into one temporary folder. It sets the current site before returning,
 * because both site repositories share that one CurrentSite instance. xUnit makes a new class
 * instance for each test, so each test gets its own folder, which Dispose removes.
 */
using System;
using System.IO;
using CameraCompanion.Settings;
using CameraCompanion.Settings.Private;
using Common.Settings;
using Common.Settings.Private;
using Xunit;

namespace CameraCompanion.Tests.Settings
{
    public sealed class SettingsServiceTests : IDisposable
    {
        /// <summary>
        /// A fresh folder under the temp path for each test instance, so tests never read one
        /// another's files; the "N" format gives the GUID as 32 hex digits with no hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-settings-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Both services in the first test use this one id, so the second service sees the same
        /// current site as the first.
        /// </summary>
        private readonly Guid siteId = Guid.NewGuid();

        public void Dispose()
        {
            // The folder may never have been created, and Directory.Delete throws
            // DirectoryNotFoundException for a missing path; the recursive flag removes the XML
            // files inside it as well.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EachScopeIsWrittenToItsOwnFileAndReadBack()
        {
            var service = CreateService();
            Attach(new ForceSoftwareRendering(), service).Value = true;
            Attach(new LiveViewVolumeSetting(), service).Value = 12;
            Attach(new SequenceItemDurationSetting(), service).Value = 9;
            Attach(new ConfigurationAccess(), service).Value = true;

            // Each check reads all four files, so a setting that lands in the wrong file or in
            // more than one file fails.
            AssertOnlyIn("ApplicationSettings.xml", "ForceSoftwareRendering");
            AssertOnlyIn("UserSettings.xml", "LiveViewVolumeSetting");
            AssertOnlyIn("UserSiteSettings.xml", "SequenceItemDurationSetting");
            AssertOnlyIn("ApplicationSiteSettings.xml", "ConfigurationAccess");

            // A new service over the same folder, so the values asserted below must come from the
            // files the first service wrote, not from its memory.
            var second = CreateService();
            Assert.True(Attach(new ForceSoftwareRendering(), second).Value);
            Assert.Equal(12, Attach(new LiveViewVolumeSetting(), second).Value);
            Assert.Equal(9, Attach(new SequenceItemDurationSetting(), second).Value);
            Assert.True(Attach(new ConfigurationAccess(), second).Value);
        }

        [Fact]
        public void SettingOfUnknownScopeFails()
        {
            // A bare ReadWriteSetting<int> belongs to none of the four scopes, so the service has
            // no repository to send it to.
            var setting = Attach(new ReadWriteSetting<int>(3), CreateService());

            Assert.Throws<InvalidOperationException>(() => setting.Value);
            Assert.Throws<InvalidOperationException>(() => setting.Value = 4);
        }

        private SettingsService CreateService()
        {
            // TestPath implements both data path interfaces, so the application and per-user
            // handlers all resolve to the same temporary folder.
            var dataPath = new TestPath(folder);
            var version = new SettingsVersion();
            // The application repository is the only one built right away; the other three are
            // wrapped in Lazy and are built the first time the service needs them.
            var applicationRepository = new ApplicationSettingsRepository(
                new ApplicationSettingsFileHandler(dataPath, new ApplicationSettingsFileName()),
                new SettingsSerializer(),
                new SettingsUpgradeService(),
                version);
            // One CurrentSite is shared by both site repositories and gets its value at the end of
            // CreateService.
            var currentSite = new CurrentSite();
            var service = new SettingsService(
                applicationRepository,
                new Lazy<IApplicationSiteSettingsRepository>(() => new ApplicationSiteSettingsRepository(
                    new ApplicationSiteSettingsFileHandler(dataPath, new ApplicationSiteSettingsFileName()),
                    new SettingsSerializer(),
                    new SettingsUpgradeService(),
                    version,
                    currentSite)),
                new Lazy<IUserSettingsRepository>(() => new UserSettingsRepository(
                    new UserSettingsFileHandler(dataPath, new UserSettingsFileName()),
                    new SettingsSerializer(),
                    new SettingsUpgradeService(),
                    version)),
                new Lazy<IUserSiteSettingsRepository>(() => new UserSiteSettingsRepository(
                    new UserSiteSettingsFileHandler(dataPath, new UserSiteSettingsFileName()),
                    new SettingsSerializer(),
                    new SettingsUpgradeService(),
                    version,
                    currentSite)));
            // CurrentSite is itself a setting, so it can only take a value once it is attached to
            // the service; until then the site repositories would have no site to work with.
            Attach(currentSite, service).Value = new SettingsGroupSerializable { Id = siteId, Name = "site" };
            return service;
        }

        /// <summary>
        /// Links the setting to the service and hands the same object back, so a call can go
        /// straight on to .Value.
        /// </summary>
        private static T Attach<T>(T setting, ISettingsService service) where T : ISetting
        {
            setting.SetSettingsService(service);
            return setting;
        }

        private void AssertOnlyIn(string fileName, string settingName)
        {
            foreach (var file in new[] { "ApplicationSettings.xml", "UserSettings.xml", "UserSiteSettings.xml", "ApplicationSiteSettings.xml" })
            {
                var path = Path.Combine(folder, file);
                // A file that was never written counts as empty, so its setting is expected to be
                // absent.
                var text = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
                // Matches the opening element, for example "<LiveViewVolumeSetting>", and expects
                // it in the named file only.
                Assert.Equal(file == fileName, text.Contains("<" + settingName + ">"));
            }
        }

        /// <summary>
        /// A fixed string setting that answers both data path interfaces with the temporary folder.
        /// </summary>
        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }
    }
}
