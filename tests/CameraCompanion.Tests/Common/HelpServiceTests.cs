/*
 * HelpService is built over a temporary folder that stands as the program folder, with a de
 * language folder so localization picks German. A Launcher records what it is asked to show
 * instead of opening a window. The tests check the help page path and the contents file taken from
 * those recorded parameters.
 */
using System;
using System.IO;
using Common.Help;
using Common.Help.Private;
using Common.Localization.Private;
using Common.Settings;
using Telvonex.UI.Controls.HelpViewer;
using Xunit;

namespace CameraCompanion.Tests.Common
{
    public sealed class HelpServiceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-help-" + Guid.NewGuid().ToString("N"));
        private readonly Launcher launcher = new Launcher();

        public HelpServiceTests()
        {
            // A language folder beside the program makes de the current language.
            Directory.CreateDirectory(Path.Combine(folder, "de"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void HelpPageOfTheCurrentLanguageIsShown()
        {
            CreateService().ShowHelp(null, HelpId.CameraSettings);

            // The page lies under the language folder's help folder, while the contents file is
            // shared in _common_resources.
            Assert.Equal(Path.Combine(folder, "de", "help", "configuration_camera_settings.html"), launcher.Shown.Source.LocalPath);
            Assert.Equal(Path.Combine(folder, "_common_resources", "contents.xml"), launcher.Shown.ContentsFile);
        }

        [Fact]
        public void UnknownHelpIdShowsTheUnknownPage()
        {
            // 999 is cast to HelpId and has no matching page.
            CreateService().ShowHelp(null, (HelpId)999);

            Assert.Equal("unknown", Path.GetFileName(launcher.Shown.Source.LocalPath));
        }

        private HelpService CreateService()
        {
            var entry = new EntryPath(folder);
            // The same entry path feeds both localization and help, so the language folder and the
            // pages resolve under one root.
            return new HelpService(new LocalizationService(new DirectoryHelper(), entry), entry, launcher);
        }

        private class EntryPath : ProductSetting<string>, IEntryAssemblyPath
        {
            public EntryPath(string value) : base(value)
            {
            }
        }

        private class Launcher : IHelpLauncherService
        {
            public HelpDialogParameters Shown { get; private set; }

            public void ShowHelp(HelpDialogParameters parameters)
            {
                // Keeps only the latest parameters, which the tests read after a single ShowHelp
                // call.
                Shown = parameters;
            }
        }
    }
}
