/*
 * Lets the user save a PDF configuration sheet for the current site and then opens it. The save
 * command can run only while the camera service lists at least one camera. When it runs, it
 * proposes a file name built from the site name and shows a save dialog. It then runs sheet
 * generation inside a progress dialog whose cancel action cancels a shared token source.
 * Generation fetches per-camera configuration data and asks whether to continue if any camera has
 * errors. It then builds the sheet data and composes the PDF. The folder of the last chosen file
 * is kept in a static field shared by every instance.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Core.Components.Pdf;
using Services.Components.Cameras;
using Services.Components.Configuration.Cameras;
using Services.Components.ConfigurationSheet;
using Services.Components.ConfigurationSheet.Composer;
using Services.Components.OS;
using Services.Components.Sites;
using CameraCompanion.Components.Progress;

namespace CameraCompanion.Components.Configuration.Sites.ConfigurationSheet
{
    public class ConfigurationSheetControlViewModel : ViewModelBase, IConfigurationSheetControlViewModel
    {
        #region fields

        /// <summary>
        /// Starting folder for the save dialog until a file has been chosen once in this process.
        /// </summary>
        private static readonly string DefaultSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// The same template is handed to the helper, which formats it with an empty string to tell
        /// whether anything of the site name survived cleaning.
        /// </summary>
        private const string FilenameTemplate = "{0}.pdf";

        private readonly IConfigurationSheetBuilder configurationSheetBuilder;
        private readonly IConfigurationSheetService configurationSheetService;
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        private readonly ISheetComposerService sheetComposerService;
        private readonly ISiteService siteService;
        private readonly ICameraService cameraService;
        private readonly IShell shell;

        /// <summary>
        /// This is static, so every instance of this view model shares it. It is written after
        /// every confirmed dialog, even when generation was canceled or failed, because the
        /// assignment sits after the try/catch.
        /// </summary>
        private static string lastSaveDirectory;

        #endregion

        #region constructors

        public ConfigurationSheetControlViewModel(IConfigurationSheetBuilder configurationSheetBuilder,
            IConfigurationSheetService configurationSheetService,
            IProgressService progressService,
            IViewService viewService,
            ISheetComposerService sheetComposerService,
            ISiteService siteService,
            ICameraService cameraService,
            IShell shell)
        {
            this.configurationSheetBuilder = configurationSheetBuilder;
            this.configurationSheetService = configurationSheetService;
            this.progressService = progressService;
            this.viewService = viewService;
            this.sheetComposerService = sheetComposerService;
            this.siteService = siteService;
            this.cameraService = cameraService;
            this.shell = shell;

            this.SaveCommandAsync = new RelayCommandAsync(this.SaveConfigurationSheetAsync, this.CanCreateConfigurationDocument);
        }

        #endregion

        #region properties

        public ICommand SaveCommandAsync { get; }
        #endregion

        #region methods

        private async Task SaveConfigurationSheetAsync()
        {
            Log.Info("Started saving a configuration sheet for the site");
            var dialogSettings = this.GetSaveFileDialogSettings();
            // The dialog returns a nullable bool. Null or false means the user dismissed it, so
            // nothing is generated and the remembered folder stays unchanged.
            var result = this.viewService.ShowSaveFileDialog(this, dialogSettings);
            if (result != null && result.Value)
            {
                // The chosen path is read back from the same settings object that was handed to
                // the dialog.
                string filePath = dialogSettings.FileName;
                try
                {
                    using (var cancellationTokenSource = new CancellationTokenSource())
                    {
                        // The generation task is created here, before the progress dialog appears.
                        // The identity lambda passes the task's bool through as the dialog's
                        // success flag. The token source's Cancel is the dialog's cancel action,
                        // and the using block disposes the source only after the dialog's task has
                        // completed.
                        var dialogResult =  await this.progressService.ShowProgressDialogAsync(this, this.GenerateConfigurationSheetAsync(cancellationTokenSource.Token, filePath),
                                                                                    Properties.Resources.ConfigSheet_Title, Properties.Resources.ConfigSheet_ProgressText,
                                                                                    Properties.Resources.ConfigSheet_UnableToSave, succeeded =>  succeeded,
                                                                                    null, cancellationTokenSource.Cancel);

                        // False when the user declined the error warning or generation failed, so
                        // no viewer is launched.
                        if (dialogResult)
                        {
                            Log.Info("Finished saving configuration sheet: {0}", filePath);
                            // Opens the finished file through the shell with no arguments. A
                            // launch failure surfaces as the Win32Exception caught below.
                            await this.shell.StartAsync(filePath, "");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    Log.Info("Canceled configuration sheet creation.");
                }
                catch (Win32Exception)
                {
                    Log.Warn("Unable to open sheet file.");
                }
                catch (ConfigurationSheetException exception)
                {
                    Log.Error("Error when creating configuration sheet: {0}", exception);
                }
                catch (Core.Components.Pdf.PdfException exception)
                {
                    Log.Info("Failed to generate pdf: {0}", exception);
                }

                catch (FileNotFoundException fileNotFoundException)
                {
                    // This clause must come before the IOException one because
                    // FileNotFoundException derives from IOException. Placed after it, the clause
                    // would be unreachable and the compiler rejects it.
                    Log.Error("Could not find file when saving configuration sheet: {0}", fileNotFoundException);
                }
                catch (FormatException formatException)
                {
                    Log.Error("Invalid format when saving configuration sheet: {0}", formatException);
                }
                catch (ArgumentException argumentException)
                {
                    // This also catches ArgumentNullException and ArgumentOutOfRangeException,
                    // since both derive from ArgumentException.
                    Log.Error("Error when saving configuration sheet: {0}", argumentException);
                }
                catch (IOException ex)
                {
                    Log.Info("IOException when saving configuration sheet: {0}", ex);
                }
                // The handlers above only log, so every listed failure still reaches this line.
                // Other exception types propagate and skip it.
                ConfigurationSheetControlViewModel.lastSaveDirectory = Path.GetDirectoryName(dialogSettings.FileName);
            }
        }

        private bool CanCreateConfigurationDocument()
        {
            // An empty camera list disables the save command.
            return this.cameraService.Cameras.Any();
        }

        private SaveFileDialogSettings GetSaveFileDialogSettings()
        {
            // For example, the site name "Front/Door" becomes "Front/Door.pdf" and then
            // "FrontDoor.pdf". An empty name leaves only ".pdf", which the helper prefixes with
            // the default site name.
            var filename = ConfigurationSheetControlViewModelHelper.RemoveInvalidCharacters(
                            String.Format(CultureInfo.InvariantCulture, FilenameTemplate, this.siteService.CurrentSite.Name), FilenameTemplate);
            return new SaveFileDialogSettings
            {
                InitialDirectory = ConfigurationSheetControlViewModel.lastSaveDirectory ?? DefaultSaveDirectory,
                FileName = filename,
                Filter = Properties.Resources.ConfigurationSheetControlViewModel_PDFDocument
            };
        }

        private async Task<bool> GenerateConfigurationSheetAsync(CancellationToken ct, string filePath)
        {
            // The token reaches only the data fetch. Once the data has arrived, cancellation is
            // not checked again before composing.
            var configurationData = await this.configurationSheetService.GetConfigurationDataAsync(ct);
            var camerasWithError = configurationData.Count(HasError);
            // The warning appears only when at least one camera has an error. It is shown from
            // inside the running generation task, while the progress dialog is open.
            if (camerasWithError != 0 && !ContinueIfError(camerasWithError))
            {
                // Returning false writes no file and makes the progress dialog report failure.
                return false;
            }

            await this.sheetComposerService.CreateConfigurationSheetAsync(filePath, this.configurationSheetBuilder.BuildSiteSheetData(configurationData));
            return true;
        }

        private bool ContinueIfError(int camerasWithError)
        {
            // Exactly one error uses the singular text. Otherwise the count fills the plural
            // text's placeholder.
            var text = (camerasWithError == 1)
                ? Properties.Resources.ConfigSheet_CameraHasErrorWarning
                : string.Format(CultureInfo.InvariantCulture, Properties.Resources.ConfigSheet_CamerasHaveErrorWarning,
                    camerasWithError);
            var result = this.viewService.ShowMessageBox(this,
                text,
                Properties.Resources.ConfigSheet_Title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);
            // Any answer other than No, including closing the box, continues generation.
            return !(result == MessageBoxResult.No);
        }

        private static bool HasError(CameraConfigurationData configurationData)
        {
            // A camera counts as having an error when its status is not Success, or when its
            // storage is in any state besides Online, Disabled or NoRecording. For example,
            // Success with Online storage is no error, but Success with any other storage state
            // is.
            return configurationData.Status != ConfigurationStatus.Success ||
                   (configurationData.StorageStatus != StorageStatus.Online &&
                    configurationData.StorageStatus != StorageStatus.Disabled &&
                    configurationData.StorageStatus != StorageStatus.NoRecording);
        }

        #endregion

    }
}
