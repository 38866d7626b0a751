/*
 * Builds the help viewer parameters for a help id and hands them to the launcher. The id is mapped
 * to an HTML file name, which is combined with the language folder under the application path. The
 * table of contents comes from a shared resources folder that does not depend on the language.
 */
using System;
using System.IO;
namespace Common.Help.Private
{

    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Controls.HelpViewer;
    using Telvonex.UI.Mvvm;

    using Common.Localization;
    using Common.Settings;

    [SingleInstance]
    internal class HelpService : IHelpService
    {
        private const string HelpContentsFile = "contents.xml";

        private const string HelpPath = "help";

        private const string CommonResourcesPath = "_common_resources";

        private readonly ILocalizationService localizationService;
        private readonly IEntryAssemblyPath entryAssemblyPath;
        private readonly IHelpLauncherService helpLauncherService;

        public HelpService(ILocalizationService localizationService, IEntryAssemblyPath entryAssemblyPath, IHelpLauncherService helpLauncherService)
        {
            this.localizationService = localizationService;
            this.entryAssemblyPath = entryAssemblyPath;
            this.helpLauncherService = helpLauncherService;
        }

        public void ShowHelp(IViewModelBase owner, HelpId helpId)
        {
            string helpFile;

            // Ids missing from the table are logged and fall through with the file name "unknown",
            // so the launch still continues.
            if (!HelpIdFileNames.HelpListFiles.TryGetValue(helpId, out helpFile))
            {
                Log.Error("Unable to find the corresponding help file for " + helpId);
                helpFile = "unknown";
            }

            Log.Info("Help file {0} = {1}", helpId, helpFile);
            // For an entry path C:\App, language code de-DE and HelpId.LogIn, the page URI becomes
            // C:\App\de-DE\help\login.html and the contents file
            // C:\App\_common_resources\contents.xml.
            var currentLocalization = Path.Combine(this.entryAssemblyPath.Value, this.localizationService.GetCurrentLanguageCode(), HelpService.HelpPath);
            var commonResources = Path.Combine(this.entryAssemblyPath.Value, HelpService.CommonResourcesPath);

            var parameters = new HelpDialogParameters(
                new Uri(Path.Combine(currentLocalization, helpFile)),
                currentLocalization,
                Path.Combine(commonResources, HelpService.HelpContentsFile),
                Properties.Resources.HelpViewer_Title,
                false,
                300d);
            
            this.helpLauncherService.ShowHelp(parameters);
        }
    }
}
