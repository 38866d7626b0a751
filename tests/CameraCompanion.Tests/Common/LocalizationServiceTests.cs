/*
 * LocalizationService is built over a temporary folder standing as the program folder, and the
 * language code comes from the subfolders found there. One test uses the real program folder
 * through TestProgram, and one checks LanguageSetting on its own.
 */
using System;
using System.IO;
using CameraCompanion.Tests.Workspace;
using Common.Localization;
using Common.Localization.Private;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.Common
{
    public sealed class LocalizationServiceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-lang-" + Guid.NewGuid().ToString("N"));

        public LocalizationServiceTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LanguageIsTakenFromTheLanguageFolderBesideTheProgram()
        {
            // The shared _common_resources folder is passed over, and sv-SE, the only other
            // folder, is taken as the language.
            Directory.CreateDirectory(Path.Combine(folder, "_common_resources"));
            Directory.CreateDirectory(Path.Combine(folder, "sv-SE"));

            Assert.Equal("sv-SE", CreateService().GetCurrentLanguageCode());
        }

        [Fact]
        public void EnglishIsChosenWhenNoLanguageFolderExists()
        {
            // An empty program folder gives the default code en.
            Assert.Equal("en", CreateService().GetCurrentLanguageCode());
        }

        [Fact]
        public void TheBuildOutputsFoldersLeaveTheDefaultLanguage()
        {
            using (var program = new TestProgram())
            {
                // The real output folder holds other folders such as FilePlayer, and none of them
                // is taken as a language.
                Assert.True(Directory.Exists(Path.Combine(program.Resolve<IEntryAssemblyPath>().Value, "FilePlayer")));
                Assert.Equal("en", program.Resolve<ILocalizationService>().GetCurrentLanguageCode());
            }
        }

        [Fact]
        public void LanguageSettingMustBeSetBeforeItIsRead()
        {
            var setting = new LanguageSetting();

            // Reading before any value is set throws; once set, the value reads back.
            Assert.Throws<InvalidOperationException>(() => setting.CurrentLanguage);
            setting.CurrentLanguage = "de";
            Assert.Equal("de", setting.CurrentLanguage);
        }

        private LocalizationService CreateService()
        {
            return new LocalizationService(new DirectoryHelper(), new EntryPath(folder));
        }

        private class EntryPath : ProductSetting<string>, IEntryAssemblyPath
        {
            public EntryPath(string value) : base(value)
            {
            }
        }
    }
}
