/*
 * Checks how ContactInformationService imports company text files from a data folder, with every
 * collaborator built by hand instead of by a container. CreateSetting builds a
 * ContactInformationSetting backed by a settings repository in the same folder. The tests call it
 * again after the import to read the stored value through a fresh instance, so they see what was
 * saved and not a copy in memory. After an import, a file with a _Saved suffix exists for each
 * accepted file and one with an _Invalid suffix for each refused one.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CameraCompanion.Configuration.ContactInformation;
using CameraCompanion.Configuration.ContactInformation.Private;
using CameraCompanion.Settings;
using CameraCompanion.Settings.Private;
using Common.FileSystem.Private;
using Common.Settings;
using Common.Settings.Private;
using Xunit;

namespace CameraCompanion.Tests.Startup
{
    public sealed class ContactInformationImportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-contact-" + Guid.NewGuid().ToString("N"));

        public ContactInformationImportTests()
        {
            // The folder is created first because the files to import are written into it before
            // the service runs.
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task CompanyFilesInTheDataFolderAreImportedIntoTheSettingAndMarkedSaved()
        {
            // The run of spaces in the company name comes back as a single space after import, as
            // the first assertion checks.
            File.WriteAllText(Path.Combine(folder, "CompanyName.txt"), "Acme   Security");
            File.WriteAllText(Path.Combine(folder, "Details.txt"), "Call 555 0100");
            var setting = CreateSetting();

            await CreateService(setting).ImportContactInformationAsync();

            // A new setting instance reads from the repository, so this checks the stored value.
            Assert.Equal("Acme Security", CreateSetting().Value.CompanyName);
            Assert.Equal("Call 555 0100", CreateSetting().Value.ContactInformationDetails);
            Assert.True(File.Exists(Path.Combine(folder, "CompanyName_Saved.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "Details_Saved.txt")));
        }

        [Fact]
        public async Task InvalidCompanyNameIsSetAsideAndTheSavedNameKept()
        {
            var setting = CreateSetting();
            // A name is saved first, so the test can show that a refused file does not overwrite
            // it.
            setting.Value = new ContactInformationSerializable { CompanyName = "Acme Security" };
            // The tag in angle brackets makes the validator refuse the name.
            File.WriteAllText(Path.Combine(folder, "CompanyName.txt"), "<b>Acme");

            await CreateService(setting).ImportContactInformationAsync();

            Assert.Equal("Acme Security", CreateSetting().Value.CompanyName);
            Assert.True(File.Exists(Path.Combine(folder, "CompanyName_Invalid.txt")));
        }

        private ContactInformationService CreateService(ContactInformationSetting setting)
        {
            var files = new FileSystemOperations();
            var validator = new ContactContentValidator();
            // One DataPath is shared by the service and the image importer, so both use the test
            // folder.
            var dataPath = new DataPath(folder);
            return new ContactInformationService(
                setting,
                dataPath,
                new CompanyNameImporter(files, validator),
                new CompanyDetailsImporter(setting, files, validator),
                new CompanyImageImporter(setting, files, new ImageVerifierService(), dataPath));
        }

        private ContactInformationSetting CreateSetting()
        {
            // The repository is assembled from its file handler, serializer, upgrade service and
            // version, and DataPath points it at the test folder.
            var repository = new ApplicationSettingsRepository(
                new ApplicationSettingsFileHandler(new DataPath(folder), new ApplicationSettingsFileName()),
                new SettingsSerializer(),
                new SettingsUpgradeService(),
                new SettingsVersion());
            var setting = new ContactInformationSetting();
            // Only the application repository is given to SettingsService; its other three
            // dependencies are passed as null.
            setting.SetSettingsService(new SettingsService(repository, null, null, null));
            return setting;
        }

        private class DataPath : ProductSetting<string>, IApplicationDataPath
        {
            public DataPath(string value) : base(value)
            {
            }
        }
    }
}
