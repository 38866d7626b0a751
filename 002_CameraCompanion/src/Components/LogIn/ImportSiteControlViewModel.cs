/*
 * Lets the user pick a site file and import it, behind an enabled-state predicate from the caller
 * and a site-limit check. The command hands ImportSiteAsync to the site-limit service. That method
 * shows an open-file dialog and derives a site name from the chosen file. If the name is already
 * used, it asks whether to replace the existing site, then runs the import behind a progress
 * dialog. The result selects the caller's success callback, an offer to open the product download
 * address, or a failure message.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Progress;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.Import;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using Common.OS;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace CameraCompanion.Components.LogIn
{
    internal class ImportSiteControlViewModel : ViewModelBase, IImportSiteControlViewModel
    {
        private const string SiteFileExtension = @".accs";
        private static readonly string DefaultImportDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Static, so the last used folder is shared by every instance for the life of the process;
        /// null until a file is first picked, in which case the Personal folder is used.
        /// </summary>
        private static string lastImportDirectory;
        private readonly IViewService viewService;
        private readonly IImportSiteService importSiteService;
        private readonly ISiteNameHelper siteNameHelper;
        private readonly Action importSuccessfulAction;
        /// <summary>
        /// One settings object is reused for every import; its FileName carries the dialog's
        /// selection into the import call and is reset afterwards.
        /// </summary>
        private readonly OpenFileDialogSettings settings;
        private readonly IShell shell;
        private readonly IProductUpdateAddress productUpdateAddress;
        private readonly IProgressService progressService;

        public ImportSiteControlViewModel(IViewService viewService, IImportSiteService importSiteService, ISiteNameHelper siteNameHelper, Action importSuccessfulAction, Func<bool> canImportSite, IShell shell, IProductUpdateAddress productUpdateAddress, IProgressService progressService,ISiteLimitService siteLimitService)
        {
            this.viewService = viewService;
            this.importSiteService = importSiteService;
            this.importSuccessfulAction = importSuccessfulAction;
            this.siteNameHelper = siteNameHelper;
            this.shell = shell;
            this.productUpdateAddress = productUpdateAddress;
            this.progressService = progressService;

            // canImportSite only controls whether the command is enabled; executing it passes
            // ImportSiteAsync and this view model to the site-limit service.
            ImportSiteCommand = new RelayCommandAsync(() => siteLimitService.InvokeIfSiteLimitNotReachedAsync(ImportSiteAsync, this), canImportSite);
            settings = new OpenFileDialogSettings
            {
                DefaultExt = SiteFileExtension,
                Filter = Properties.Resources.Import_SiteFilter,
                Title = Properties.Resources.Import_SiteFileTitle,
                MultipleSelect = false
            };
        }

        public ICommand ImportSiteCommand { get; private set; }

        private async Task ImportSiteAsync()
        {
            Log.Info("ControlEvent - Import site.");
            settings.InitialDirectory = lastImportDirectory ?? DefaultImportDirectory;

            bool? showDialogResult = viewService.ShowOpenFileDialog(this, settings);
            // A cancelled dialog returns here before the remembered folder or any site is touched.
            if (showDialogResult == false)
            {
                return;
            }

            // The folder is remembered before importing, so the next dialog opens there even if
            // this import fails.
            lastImportDirectory = Path.GetDirectoryName(settings.FileName);

            // Stays false when no site has the name, and also when the user answers No to
            // replacing.
            bool replaceIfExisting = false;
            string siteName = siteNameHelper.GetSiteNameFromFileName(settings.FileName);
            if (importSiteService.IsSiteNameUsedByAnySite(siteName))
            {
                replaceIfExisting = ConfirmReplaceSite();
            }

            // The import task is started here and handed to the progress dialog, which returns its
            // result once finished.
            ImportResult importResult = await progressService.ShowProgressDialogAsync(this, ImportSiteAsync(replaceIfExisting, siteName), Properties.Resources.Import_SiteFileTitle, Properties.Resources.Import_ImportingSite);
            HandleImportSite(importResult);

            // Reached only when no exception escapes, so the next dialog does not start with this
            // file preselected.
            settings.FileName = string.Empty;
        }

        /// <summary>
        /// Reads settings.FileName, so it must run before that field is cleared.
        /// </summary>
        private Task<ImportResult> ImportSiteAsync(bool replaceIfExisting, string siteName)
        {
            return importSiteService.ImportSiteAsync(settings.FileName, replaceIfExisting, siteName);
        }

        private bool ConfirmReplaceSite()
        {
            MessageBoxResult messageBoxResult = viewService.ShowMessageBox(this, Properties.Resources.LogInControlViewModel_DuplicateImportName, Properties.Resources.LogInControlViewModel_DuplicateImportName_Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            return messageBoxResult == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Any result other than Successful or UnreadableFileVersion falls to the generic failure
        /// message.
        /// </summary>
        private void HandleImportSite(ImportResult importResult)
        {
            switch (importResult)
            {
                case ImportResult.Successful:
                    importSuccessfulAction();
                    break;
                case ImportResult.UnreadableFileVersion:
                    ShowWrongVersionMessage();
                    break;
                default:
                    ShowImportFailedMessage();
                    break;
            }
        }

        private void ShowWrongVersionMessage()
        {
            // Regex.Unescape turns escape sequences in the resource text, such as \n, into the
            // actual characters before display.
            MessageBoxResult messageBoxResult = viewService.ShowMessageBox(this, Regex.Unescape(Properties.Resources.ImportSiteControlViewModel_WrongVersionMessage), Properties.Resources.ImportSiteControlViewModel_WrongVersionTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // Yes opens the download address through the shell; the returned task is not
                // awaited, and FailOnFaulted is chained onto it.
                shell.StartAsync(productUpdateAddress.DownloadProductAddress, "", ProcessWindowStyle.Normal).FailOnFaulted();
            }
        }

        private void ShowImportFailedMessage()
        {
            viewService.ShowMessageBox(this, Properties.Resources.LogInControlViewModel_ImportFailed, Properties.Resources.LogInControlViewModel_ImportFailed_Title, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
