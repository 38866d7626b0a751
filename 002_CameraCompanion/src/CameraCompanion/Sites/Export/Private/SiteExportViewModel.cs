namespace CameraCompanion.Sites.Export.Private
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;

    using global::Common.OS;

    using CameraCompanion.Cameras;
    using CameraCompanion.Properties;
    using CameraCompanion.Components.Configuration.Sites.Export;

    /// <summary>
    /// The view model for site export
    /// </summary>
    internal class SiteExportViewModel : ViewModelBase, ISiteExportViewModel
    {
        // Constants
        private const string FilenameTemplate = "{0}.accs";

        // Dependencies
        private readonly IViewService viewService;
        private readonly ISiteService siteService;
        private readonly ICameraService cameraService;
        private readonly ISiteExportService siteExportService;
        private readonly IExplorer explorer;

        // Properties
        private readonly RelayCommandAsync exportCommand;
        
        // Save files
        private static readonly string DefaultSaveDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        /// <summary>
        /// Static, so the last folder is shared by all instances and lasts only for the process. It
        /// stays null until the first save.
        /// </summary>
        private static string lastSaveDirectory;

        /// <summary>
        /// Initializes a new instance of the <see cref="SiteExportViewModel"/> class.
        /// </summary>
        /// <param name="viewService">
        /// The view Service.
        /// </param>
        /// <param name="siteService">
        /// The site Service.
        /// </param>
        /// <param name="cameraService">
        /// The camera Service.
        /// </param>
        /// <param name="siteExportService">
        /// The site Service Export.
        /// </param>
        /// <param name="explorer">
        /// The explorer.
        /// </param>
        public SiteExportViewModel(IViewService viewService, ISiteService siteService, ICameraService cameraService, ISiteExportService siteExportService, IExplorer explorer)
        {
            this.viewService = viewService;
            this.siteService = siteService;
            this.cameraService = cameraService;
            this.siteExportService = siteExportService;
            this.explorer = explorer;

            // The command is enabled only while at least one camera is present.
            this.exportCommand = new RelayCommandAsync(this.ExportSiteAsync, this.CanExportSite);
        }

        /// <summary>
        /// Gets ExportSiteInfoMessage.
        /// </summary>
        public string ExportSiteInfoMessage
        {
            get
            {
                // Check site is valid before exporting, give error if not.
                if (!this.CanExportSite())
                {
                    return Resources.SiteExport_CanNotExportInfo;
                }
                return Resources.SiteExport_CanExportInfo;
            }
        }

        /// <summary>
        /// Gets ExportCommand.
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                return this.exportCommand;
            }
        }

        /// <summary>
        /// The can export site.
        /// </summary>
        /// <returns>
        /// The can export site.
        /// </returns>
        private bool CanExportSite()
        {
            // Can not export site if no cameras are connected
            return this.cameraService.Cameras.Any();
        }

        /// <summary>
        /// The export site async.
        /// </summary>
        /// <returns>
        /// The export site async.
        /// </returns>
        private async Task ExportSiteAsync()
        {
            Log.Info("ControlEvent - export site");

            // Check if file already exists, setup save file dialog
            var saveFileDialogSettings = this.GetSaveFileDialogSettings();
            // The result is a nullable bool. Only an explicit true exports; cancel or null does
            // nothing.
            var result = this.viewService.ShowSaveFileDialog(this, saveFileDialogSettings);

            if (result == true)
            {
                // Only Win32 and I/O failures are shown to the user; other exceptions leave the
                // command. A failure to open the explorer gets the same save-file error text. The
                // folder is remembered whether or not the save worked.
                try
                {
                    // Save site file.
                    await this.siteExportService.ExportSiteToFileAsync(saveFileDialogSettings.FileName);

                    // Open file explorer up with saved site location.
                    await this.explorer.OpenAndSelectAsync(saveFileDialogSettings.FileName, false);
                }
                catch (Win32Exception e)
                {
                    Log.Warn("Error in ExportSiteAsync: Could not save file: {0}", e);
                    this.ShowErrorMessage(e.Message);
                }
                catch (IOException e)
                {
                    Log.Warn("Error in ExportSiteAsync: Could not save file: {0}", e);
                    this.ShowErrorMessage(e.Message);
                }

                // Save directory in session memory
                lastSaveDirectory = Path.GetDirectoryName(saveFileDialogSettings.FileName);
            }
        }

        /// <summary>
        /// Shows an error message.
        /// </summary>
        /// <param name="message">
        /// The message to display.
        /// </param>
        private void ShowErrorMessage(string message)
        {
            // Show message in new message box
            this.viewService.ShowMessageBox(
                this,
                Resources.SaveFile_IOError.FormatUI(message), 
                Resources.SaveFile_FileError, 
                MessageBoxButton.OK, 
                MessageBoxImage.Error);
        }

        /// <summary>
        /// Initializes save file dialog settings.
        /// </summary>
        /// <returns>
        /// Returns save file dialog settings based on file path
        /// </returns>
        private SaveFileDialogSettings GetSaveFileDialogSettings()
        {
            var settings = new SaveFileDialogSettings();

            // Until a save in this process sets lastSaveDirectory, the dialog starts in the user's
            // Personal folder.
            settings.InitialDirectory = lastSaveDirectory ?? DefaultSaveDirectory;
            // The template gives "<site name>.accs", e.g. a site named "Main/Office" becomes
            // "MainOffice.accs" after cleaning.
            settings.FileName = RemoveInvalidCharacters(FilenameTemplate.FormatUI(this.siteService.CurrentSite.Name));
            settings.Filter = Resources.Export_SaveFileFilter;

            return settings;
        }

        /// <summary>
        /// Will remove any characters from a given file name that are illegal in a file name.
        /// </summary>
        /// <param name="fileName">
        /// The file name to clean.
        /// </param>
        /// <returns>
        /// Cleaned file name containing only valid characters.
        /// </returns>
        private static string RemoveInvalidCharacters(string fileName)
        {
            var reservedCharacters = Path.GetInvalidFileNameChars().ToList();
            reservedCharacters.AddRange(Path.GetInvalidPathChars());
            // '=' is stripped too, although it is legal in file names.
            reservedCharacters.Add('=');

            // '.' is in neither set, so the ".accs" extension always survives the cleaning.
            foreach (var character in reservedCharacters)
            {
                fileName = fileName.Replace(character.ToString(), string.Empty);
            }

            // If the name was empty or made only of removed characters, just ".accs" remains. The
            // default site name is then put in front, e.g. "???" gives the default name + ".accs".
            if (fileName.Equals(FilenameTemplate.FormatUI(string.Empty)))
            {
                return Resources.Default_CameraCompanion_Site_Name + fileName;
            }

            return fileName;
        }
    }
}
