/*
 * Backs the command that saves the site's configuration sheet as a PDF. Running the command first
 * asks for a file path in a save dialog. It then runs GenerateConfigurationSheetAsync under a
 * cancellable progress dialog: configuration data for all cameras is fetched, the user is warned
 * if any camera has errors and may stop, and the sheet is written through the configuration sheet
 * service. On success the saved file is opened through the shell, and the chosen folder is kept in
 * a static field shared by all instances so the next dialog starts there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Progress;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf;
using CameraCompanion.Components.Configuration.Sites.ConfigurationSheet;

using Common.OS;
using Environment = System.Environment;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ConfigurationSheetControlViewModel : ViewModelBase, IConfigurationSheetControlViewModel
    {
        private const string FilenameTemplate = "{0}.pdf";

        /// <summary>
        /// Used as the starting folder until a save has set lastSaveDirectory.
        /// </summary>
        private static readonly string DefaultSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private static string lastSaveDirectory;

        private readonly IConfigurationSheetService configurationSheetService;
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        private readonly ISiteService siteService;
        private readonly ICameraService cameraService;
        private readonly IShell shell;

        public ConfigurationSheetControlViewModel(IConfigurationSheetService configurationSheetService, IProgressService progressService,
            IViewService viewService, ISiteService siteService, ICameraService cameraService, IShell shell)
        {
            this.configurationSheetService = configurationSheetService;
            this.progressService = progressService;
            this.viewService = viewService;
            this.siteService = siteService;
            this.cameraService = cameraService;
            this.shell = shell;
            // The command can run only when CanCreateConfigurationDocument finds at least one
            // camera.
            this.saveCommandAsync = new RelayCommandAsync(SaveConfigurationSheetAsync, CanCreateConfigurationDocument);
        }

        private readonly ICommand saveCommandAsync;

        public ICommand SaveCommandAsync
        {
            get { return this.saveCommandAsync; }
        }

        /// <summary>
        /// Nothing happens unless the dialog returns true. The generation task is created when the
        /// argument is evaluated, before the progress dialog is shown, and cts.Cancel is handed to
        /// the progress service along with the token passed to data gathering.
        /// </summary>
        private async Task SaveConfigurationSheetAsync()
        {
            Log.Info("Started saving a configuration sheet for the site");
            SaveFileDialogSettings settings = GetSaveFileDialogSettings();
            bool? result = viewService.ShowSaveFileDialog(this, settings);
            if (result == true)
            {
                string filePath = settings.FileName;
                // The catch blocks only log. Cancellation, a Win32Exception when opening the file,
                // PdfException, and file, format, argument and IO errors all end the command
                // quietly, while other exceptions propagate.
                try
                {
                    CancellationTokenSource cts = new CancellationTokenSource();
                    bool success = await progressService.ShowProgressDialogAsync(this, GenerateConfigurationSheetAsync(cts.Token, filePath),
                        Resources.ConfigSheet_Title,
                        Resources.ConfigSheet_ProgressText,
                        Resources.ConfigSheet_UnableToSave,
                        r => r, null, cts.Cancel);

                    // The file is opened only when success is true.
                    // GenerateConfigurationSheetAsync returns false when the user declines at the
                    // camera error prompt, and in that case no sheet is created.
                    if (success)
                    {
                        Log.Info("Finished saving configuration sheet: {0}", filePath);
                        await shell.StartAsync(filePath);
                    }
                }
                catch (OperationCanceledException)
                {
                    Log.Info("Canceled configuration sheet creation.");
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    Log.Warn("Unable to open sheet file.");
                }
                catch (PdfException e)
                {
                    Log.Info("Failed to generate pdf: {0}", e);
                }
                catch (FileNotFoundException e)
                {
                    Log.Error("Could not find file when saving configuration sheet: {0}", e);
                }
                catch (FormatException e)
                {
                    Log.Error("Invalid format when saving configuration sheet: {0}", e);
                }
                catch (ArgumentException e)
                {
                    Log.Error("Error when saving configuration sheet: {0}", e);
                }
                catch (IOException e)
                {
                    Log.Info("IOException when saving configuration sheet: {0}", e);
                }
                // Runs after the try block for every confirmed dialog, whether saving succeeded,
                // failed or was cancelled, so the next dialog starts in the same folder.
                lastSaveDirectory = Path.GetDirectoryName(settings.FileName);
            }
        }

        private bool CanCreateConfigurationDocument()
        {
            return this.cameraService.Cameras.Any();
        }

        private SaveFileDialogSettings GetSaveFileDialogSettings()
        {
            // The site name fills the "{0}.pdf" template and disallowed characters are stripped.
            // The template is passed along so that an empty site name can be detected.
            var filename = ConfigurationSheetControlViewModelHelper.RemoveInvalidCharacters(
                string.Format(CultureInfo.InvariantCulture, FilenameTemplate, this.siteService.CurrentSite.Name), FilenameTemplate);

            return new SaveFileDialogSettings
            {
                InitialDirectory = lastSaveDirectory ?? DefaultSaveDirectory,
                FileName = filename,
                Filter = Resources.ConfigurationSheetControlViewModel_PDFDocument
            };
        }

        /// <summary>
        /// The error prompt is shown from inside this task, after data gathering and while the
        /// progress dialog is still open. Returns true after the sheet is created, and false when
        /// the user chooses not to continue.
        /// </summary>
        private async Task<bool> GenerateConfigurationSheetAsync(CancellationToken ct, string filePath)
        {
            IEnumerable<CameraConfigurationData> configurationData = await this.configurationSheetService.GetConfigurationDataAsync(ct);
            int camerasWithError = configurationData.Count(HasError);
            if (camerasWithError == 0 || ContinueIfError(camerasWithError))
            {
                await this.configurationSheetService.CreateConfigurationSheetAsync(filePath, configurationData);
                return true;
            }

            return false;
        }

        private bool ContinueIfError(int camerasWithError)
        {
            // A single camera gets its own warning text, while for two or more the count is
            // formatted into the plural message. Any answer other than No continues.
            string messageText = camerasWithError == 1
                ? Resources.ConfigSheet_CameraHasErrorWarning
                : string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_CamerasHaveErrorWarning, camerasWithError);
            return viewService.ShowMessageBox(this, messageText,
                       Resources.ConfigSheet_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.No;
        }

        /// <summary>
        /// A camera counts as having an error when its configuration status is not Ok, or when its
        /// storage status is anything other than network share, SD card or no storage.
        /// </summary>
        private static bool HasError(CameraConfigurationData configurationData)
        {
            return configurationData.Status != ConfigurationStatus.Ok
                      || (configurationData.StorageStatus != StorageStatus.NetworkShare && configurationData.StorageStatus != StorageStatus.SDCard && configurationData.StorageStatus != StorageStatus.NoStorage);
        }
    }
}
