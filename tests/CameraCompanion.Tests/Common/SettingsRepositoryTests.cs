/*
 * Both repositories are built by hand over a temporary folder, and a fresh repository is made for
 * every read, so values must come from the XML file and not from memory. The version passed to
 * CreateApplicationRepository is the settings version the repository expects, which shows how a
 * file of another version is handled. An older or corrupt file is replaced by an empty document of
 * the current version, while a newer one is read as it is. The user-site repository keeps separate
 * settings for each group, keyed by Guid, in one file.
 */
using System;
using System.IO;
using Common.Settings;
using Common.Settings.Private;
using Xunit;

namespace CameraCompanion.Tests.Common
{
    public sealed class SettingsRepositoryTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-settings-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SettingWrittenToFileIsReadBackByNewRepository()
        {
            // The folder does not exist yet; writing creates it and ApplicationSettings.xml.
            CreateApplicationRepository(2).WriteSetting("Language", "sv");

            Assert.True(File.Exists(Path.Combine(folder, "ApplicationSettings.xml")));
            Assert.Equal("sv", CreateApplicationRepository(2).ReadSetting("Language", "en"));
            // A key never written gives the default passed in.
            Assert.Equal(7, CreateApplicationRepository(2).ReadSetting("Missing", 7));
        }

        [Fact]
        public void CorruptFileIsResetAndDefaultsAreRead()
        {
            Directory.CreateDirectory(folder);
            // Unclosed XML that cannot be parsed.
            File.WriteAllText(Path.Combine(folder, "ApplicationSettings.xml"), "<settings");

            Assert.Equal("en", CreateApplicationRepository(2).ReadSetting("Language", "en"));
            // Reading rewrote the file as a fresh version 2 document.
            Assert.Contains("version=\"2\"", File.ReadAllText(Path.Combine(folder, "ApplicationSettings.xml")));
        }

        [Fact]
        public void FileOfVersionOneIsUpgradedToNewDocumentOfCurrentVersion()
        {
            CreateApplicationRepository(1).WriteSetting("Language", "sv");

            // The value written under version 1 is gone after the upgrade, so the default en is
            // read.
            Assert.Equal("en", CreateApplicationRepository(2).ReadSetting("Language", "en"));
            Assert.Contains("version=\"2\"", File.ReadAllText(Path.Combine(folder, "ApplicationSettings.xml")));
        }

        [Fact]
        public void FileOfNewerVersionIsKept()
        {
            CreateApplicationRepository(3).WriteSetting("Language", "sv");

            // A version 3 file is left alone by a version 2 repository, and its value still reads.
            Assert.Equal("sv", CreateApplicationRepository(2).ReadSetting("Language", "en"));
        }

        [Fact]
        public void SettingOfAnotherTypeGivesTheDefault()
        {
            CreateApplicationRepository(2).WriteSetting("Size", "large");

            // A string stored under Size cannot be read as an int, so the default 3 comes back
            // instead of an exception.
            Assert.Equal(3, CreateApplicationRepository(2).ReadSetting("Size", 3));
        }

        [Fact]
        public void EachSiteGroupKeepsItsOwnSettingsAndCanBeRenamedAndRemoved()
        {
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();
            var repository = CreateUserSiteRepository(first, "first");
            repository.WriteSetting("Camera", 1);
            // SetSettingsGroup switches the current group, so the next write of Camera goes to the
            // second group without touching the first.
            repository.SetSettingsGroup(second, "second");
            repository.WriteSetting("Camera", 2);

            Assert.Equal(1, CreateUserSiteRepository(first, "first").ReadSetting("Camera", 0));
            Assert.Equal(2, CreateUserSiteRepository(second, "second").ReadSetting("Camera", 0));

            // Rename and remove act on a group by its Guid, even from a repository whose current
            // group is now the second one.
            repository.RenameSettingsGroup(first, "renamed");
            repository.RemoveSettingsGroup(second);

            var text = File.ReadAllText(Path.Combine(folder, "UserSiteSettings.xml"));
            Assert.Contains("name=\"renamed\"", text);
            Assert.DoesNotContain(second.ToString(), text);
            // After removal the second group's value is gone, so a new repository for that group
            // reads the default 0.
            Assert.Equal(0, CreateUserSiteRepository(second, "second").ReadSetting("Camera", 0));
        }

        private ApplicationSettingsRepository CreateApplicationRepository(int version)
        {
            // The file handler takes the folder and the file name as two separate settings.
            return new ApplicationSettingsRepository(
                new ApplicationSettingsFileHandler(new TestPath(folder), new TestPath("ApplicationSettings.xml")),
                new SettingsSerializer(),
                new SettingsUpgradeService(),
                new TestVersion(version));
        }

        private UserSiteSettingsRepository CreateUserSiteRepository(Guid id, string name)
        {
            return new UserSiteSettingsRepository(
                new UserSiteSettingsFileHandler(new TestPath(folder), new TestPath("UserSiteSettings.xml")),
                new SettingsSerializer(),
                new SettingsUpgradeService(),
                new TestVersion(2),
                new TestGroup(new SettingsGroupSerializable { Id = id, Name = name }));
        }

        /// <summary>
        /// One class serves as the folder and as both file names, since each is only a string
        /// setting.
        /// </summary>
        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath, IApplicationSettingsFileName, IUserSiteSettingsFileName
        {
            public TestPath(string value) : base(value)
            {
            }
        }

        private class TestVersion : ProductSetting<int>, ISettingsVersion
        {
            public TestVersion(int value) : base(value)
            {
            }
        }

        /// <summary>
        /// Fixes the current group. Its write and settings-service hooks do nothing, so only the
        /// repository itself writes the file.
        /// </summary>
        private class TestGroup : ICurrentSettingsGroupSetting
        {
            public TestGroup(SettingsGroupSerializable value)
            {
                Value = value;
            }

            public SettingsGroupSerializable Value { get; set; }

            public SettingsGroupSerializable DefaultValue { get; set; }

            public void WriteSetting()
            {
            }

            public void SetSettingsService(ISettingsService settingsService)
            {
            }
        }
    }
}
