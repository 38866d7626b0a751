/*
 * Exports the current site to a file the user picks. The export command is enabled only while any
 * camera exists. When run, it asks the view service for a save dialog prefilled with a cleaned
 * site-based file name, writes the site through the export service, then shows the file in the
 * explorer. File and Win32 errors are logged and shown in a message box. The folder of the last
 * confirmed save is kept in a static field and becomes the starting folder of the next dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using Services.Components.Cameras;
using Services.Components.Export;
using Services.Components.OS;
using Services.Components.Sites;
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Components.Configuration.Sites.Export
{
    public class SiteExportViewModel : ViewModelBase, ISiteExportViewModel
    {
        private const string FilenameTemplate = @"{0}.accs";
        /// <summary>
        /// Personal maps to the user's Documents folder; it is used until a save has been
        /// confirmed.
        /// </summary>
        private static readonly string DefaultSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        private readonly IViewService viewService;
        private readonly ISiteService siteService;
        private readonly ICameraService cameraService;
        private readonly ISiteExportService siteExportService;
        private readonly IExplorer explorer;
        private readonly RelayCommandAsync exportCommand;
        /// <summary>
        /// Static, so it is shared by every instance for the life of the process.
        /// </summary>
        private static string lastSaveDirectory;

        public SiteExportViewModel(
            IViewService viewService,
            ISiteService siteService,
            ICameraService cameraService,
            ISiteExportService siteExportService,
            IExplorer explorer)
        {
            this.viewService = viewService;
            this.siteService = siteService;
            this.cameraService = cameraService;
            this.siteExportService = siteExportService;
            this.explorer = explorer;
            // CanExportSite is the command's can-execute predicate, so the command stays disabled
            // while the camera list is empty.
            exportCommand = new RelayCommandAsync(ExportSiteAsync, CanExportSite);
        }

        public string ExportSiteInfoMessage
        {
            get
            {
                // Evaluated on each get, so it reflects whether cameras exist at the moment it is
                // read.
                return CanExportSite() ? Resources.SiteExport_CanExportInfo : Resources.SiteExport_CanNotExportInfo;
            }
        }

        public ICommand ExportCommand
        {
            get { return exportCommand; }
        }

        private bool CanExportSite()
        {
            return cameraService.Cameras.Any();
        }

        private async Task ExportSiteAsync()
        {
            Log.Info(LogEvent.ControlEvent, @"export site");

            var saveFileDialogSettings = GetSaveFileDialogSettings();

            var isSaveFileConfirmed = viewService.ShowSaveFileDialog(this, saveFileDialogSettings);
            // The dialog returns a nullable bool; null is treated like a cancel, so nothing is
            // exported and the saved folder is kept.
            if (isSaveFileConfirmed ?? false)
            {
                try
                {
                    await siteExportService.ExportSiteToFileAsync(saveFileDialogSettings.FileName);

                    // Reached only when the export did not throw.
                    await explorer.OpenAndSelectAsync(saveFileDialogSettings.FileName, false);
                }
                catch (Win32Exception ex)
                {
                    Log.Warn("Error in ExportSiteAsync: Could not save file: {0}", ex);
                    ShowErrorMessage(ex.Message);
                }
                catch (IOException ex)
                {
                    Log.Warn("Error in ExportSiteAsync: Could not save file: {0}", ex);
                    ShowErrorMessage(ex.Message);
                }
    
                // This runs after either catch as well, so a failed save still moves the next
                // dialog's starting folder.
                lastSaveDirectory = Path.GetDirectoryName(saveFileDialogSettings.FileName);
            }
        }

        private void ShowErrorMessage(string message)
        {
            var text = Resources.SaveFile_IOError.FormatUI(message);
            viewService.ShowMessageBox(this, text, Resources.SaveFile_FileError, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private SaveFileDialogSettings GetSaveFileDialogSettings()
        {
            // The file name is built from the current site's name through the template and then
            // stripped of characters a file name may not hold.
            var settings = new SaveFileDialogSettings
            {
                InitialDirectory = lastSaveDirectory ?? DefaultSaveDirectory,
                FileName = RemoveInvalidCharacters(FilenameTemplate.FormatUI(siteService.CurrentSite.Name)),
                Filter = Resources.Export_SaveFileFilter
            };

            return settings;
        }

        private static string RemoveInvalidCharacters(string fileName)
        {
            // Every collected character is removed rather than replaced, so "x:y.accs" becomes
            // "xy.accs".
            var chars = new List<char>(Path.GetInvalidFileNameChars());
            chars.AddRange(Path.GetInvalidPathChars());
            // We need to replace the '=' sign also
            chars.Add('=');
            foreach (var c in chars)
            {
                fileName = fileName.Replace(c.ToString(), string.Empty);
            }

            // A match means the site name added no valid characters, for instance a name made only
            // of '=' signs. The default site name is then prefixed so the file is not named by its
            // extension alone.
            if (fileName.Equals(FilenameTemplate.FormatUI(string.Empty)))
            {
                return Resources.Default_CameraCompanion_Site_Name + fileName;
            }

            return fileName;
        }
    }
}
