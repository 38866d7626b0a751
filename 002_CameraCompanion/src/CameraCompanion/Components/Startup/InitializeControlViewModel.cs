/*
 * Drives the startup screen. When the view loads, it starts the application services and imports
 * contact information on a background task. If the application was launched with arguments, it
 * then imports the first one as a site file behind a progress dialog and reports the outcome in
 * message boxes. Only after these steps does it hand control back through the completion callback,
 * which is dispatched to the UI thread. IsInitializing starts true and is cleared once background
 * initialization finishes, so the view can show a busy state in the meantime.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Components.ApplicationWindow;
using Common.Help;
using CameraCompanion.Sites.Import;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;
using CameraCompanion.Configuration.ContactInformation;
using Common.OS;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using CameraCompanion.Sites.InternetSites;
using System.Text.RegularExpressions;
using System.Windows;

namespace CameraCompanion.Components.Startup
{
    public class InitializeControlViewModel 
        : ViewModelBase, IInitializeControlViewModel, IMainWindowContent, IHelpSource
    {
        /// <summary>
        /// Callback supplied by the owner and invoked by InitializeCompleted at the end of
        /// OnLoadedAsync, after initialization and any site import have finished.
        /// </summary>
        private readonly Action initializationCompleted;
        private readonly IServiceStarter serviceStarter;
        private readonly IViewService viewService;
        private readonly IImportSiteService importSiteService;
        private readonly IApplicationArgumentsService applicationArgumentsService;
        private readonly IDispatcherService dispatcher;
        private readonly IShell shell;
        private readonly IProductUpdateAddress productUpdateAddress;
        private readonly IContactInformationService contactInformationService;
        private readonly ISiteNameHelper siteNameHelper;
        private readonly IProgressService progressService;

        public InitializeControlViewModel(
            Action initializationCompleted,
            IServiceStarter serviceStarter,
            IViewService viewService,
            IApplicationArgumentsService applicationArgumentsService,
            IImportSiteService importSiteService,
            IDispatcherService dispatcher,
            IShell shell,
            IProductUpdateAddress productUpdateAddress,
            IContactInformationService contactInformationService,
            ISiteNameHelper siteNameHelper,
            IProgressService progressService)
        {
            // Only the completion callback goes through the null check; the other dependencies are
            // stored as given.
            Parameter.RequiresNotNull(initializationCompleted);

            this.serviceStarter = serviceStarter;
            this.initializationCompleted = initializationCompleted;
            this.viewService = viewService;
            this.applicationArgumentsService = applicationArgumentsService;
            this.importSiteService = importSiteService;
            this.dispatcher = dispatcher;
            this.shell = shell;
            this.productUpdateAddress = productUpdateAddress;
            this.contactInformationService = contactInformationService;
            this.siteNameHelper = siteNameHelper;
            this.progressService = progressService;
            // Starts in the busy state; InitializeAsync clears it once services and contact
            // information are ready.
            IsInitializing = true;
        }

        /// <summary>
        /// Order matters: the site import runs only after services have been started, and the
        /// completion callback runs only after any import dialogs have been closed. If an awaited
        /// step throws, InitializeCompleted is not reached.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            await InitializeAsync();
            // Any argument at all is treated as a site file path, and ImportSiteAsync uses only
            // the first.
            var isStartedWithSiteFile = applicationArgumentsService.ApplicationArguments.Any();
            if (isStartedWithSiteFile)
            {
                var importResult = await ImportSiteAsync();
                await ShowImportResultAsync(importResult);
            }
            InitializeCompleted();
        }

        public HelpId HelpId => HelpId.InitializeControl;

        public bool IsInitializing
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        private async Task InitializeAsync()
        {
            // The whole sequence runs on a thread-pool thread, so StartServices and the contact
            // import do not block the UI. IsInitializing is therefore set from that background
            // thread.
            await Task.Run(async () =>
            {
                Log.Info("Validate requirements");
                serviceStarter.StartServices();
                await contactInformationService.ImportContactInformationAsync();
                IsInitializing = false;
            });
        }

        private async Task<ImportResult> ImportSiteAsync()
        {
            var fileName = applicationArgumentsService.ApplicationArguments.First();
            Log.Info("Importing site from {0}", fileName);

            // If the user answers No to the duplicate-name prompt, isOverride stays false and the
            // import still goes ahead.
            var isOverride = false;
            var siteName = siteNameHelper.GetSiteNameFromFileName(fileName);

            if (importSiteService.IsSiteNameUsedByAnySite(siteName))
            {
                var result = viewService.ShowMessageBox(this, Resources.LogInControlViewModel_DuplicateImportName, Resources.LogInControlViewModel_DuplicateImportName_Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.Yes)
                    isOverride = true;
            }

            // importSiteService.ImportSiteAsync is called while the arguments are built, so the
            // import is already under way when its task is handed to the progress dialog, which
            // awaits it and returns its result.
            var importResult = await progressService.ShowProgressDialogAsync(this, importSiteService.ImportSiteAsync(fileName, isOverride, siteName), Resources.Import_SiteFileTitle, Resources.Import_ImportingSite);
            return importResult;
        }

        private async Task ShowImportResultAsync(ImportResult importResult)
        {
            if (importResult == ImportResult.Successful)
            {
                Log.Info("Successful import directly from file.");
            }
            else if (importResult == ImportResult.UnreadableFileVersion)
            {
                // Regex.Unescape turns escape sequences stored in the resource text, such as \n,
                // into real characters before the text is displayed.
                var message = viewService.ShowMessageBox(this, Regex.Unescape(Resources.ImportSiteControlViewModel_WrongVersionMessage), Resources.ImportSiteControlViewModel_WrongVersionTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (message == MessageBoxResult.Yes)
                {
                    try
                    {
                        // If opening the address raises a Win32Exception, the failure is only
                        // logged, no further message is shown and startup continues.
                        await shell.StartAsync(productUpdateAddress.DownloadProductAddress);
                        return;
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        Log.Warn("Failed to open path: {0}", ex);
                    }
                }
            }
            else
            {
                // Every result other than Successful or UnreadableFileVersion ends up here.
                Log.Warn("Failed to import directly from file.");
                viewService.ShowMessageBox(this, Resources.LogInControlViewModel_ImportFailed, Resources.LogInControlViewModel_ImportFailed_Title, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void InitializeCompleted()
        {
            // Dispatches to the UI thread so the callback runs there regardless of which thread
            // reaches this point.
            dispatcher.DispatchOnUIThread(() =>
            {
                Log.Info("Initialize complete");
                initializationCompleted();
            });
        }
    }
}
