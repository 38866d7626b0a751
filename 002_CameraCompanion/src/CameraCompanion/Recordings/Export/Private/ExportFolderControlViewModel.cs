/*
 * Links a folder browser control to the stored recordings export directory and exposes the
 * open-export-folder flag. The constructor gets a fresh browser view model from the supplied
 * factory and seeds its Path from the directory setting. It then watches Path, so each later
 * change is logged and written back to that setting. The flag property reads the setting directly
 * and writes it only when the value differs.
 */
using System;
using Telvonex.Core.Logging;
using Telvonex.UI.Controls.Browse;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Export.Private
{
    internal class ExportFolderControlViewModel : ViewModelBase
    {
        private readonly IRecordingsDirectorySetting recordingsDirectorySetting;
        private readonly RecordingExport.IOpenExportFolderSetting openExportFolderSetting;
        private readonly IFolderBrowserControlViewModel recordingsDirectoryViewModel;
        private readonly PropertyObserver<IFolderBrowserControlViewModel> recordingPathPropertyObserver;

        public ExportFolderControlViewModel(
            IRecordingsDirectorySetting recordingsDirectorySetting, 
            RecordingExport.IOpenExportFolderSetting openExportFolderSetting, 
            Func<IFolderBrowserControlViewModel> folderBrowserControlViewModelProvider)
        {
            this.recordingsDirectorySetting = recordingsDirectorySetting;
            this.openExportFolderSetting = openExportFolderSetting;
            // The factory is invoked once here; this instance is the one exposed through
            // RecordingsDirectoryViewModel and observed below.
            recordingsDirectoryViewModel = folderBrowserControlViewModelProvider();
            // Seeded before the observer and its handler exist, so this initial assignment is not
            // routed back into the setting.
            recordingsDirectoryViewModel.Path = recordingsDirectorySetting.Value;
            recordingsDirectoryViewModel.BrowserDescription = Resources.CustomizeControlViewModel_ExportFolderDescription;
            recordingPathPropertyObserver = new PropertyObserver<IFolderBrowserControlViewModel>(RecordingsDirectoryViewModel);
            recordingPathPropertyObserver.RegisterHandler(source => source.Path, RecordingsDirectoryChanged);
        }

        public IFolderBrowserControlViewModel RecordingsDirectoryViewModel
        {
            get
            {
                return recordingsDirectoryViewModel;
            }
        }

        public bool IsOpeningExportFolder
        {
            get
            {
                return openExportFolderSetting.Value;
            }
            set
            {
                // Skips the write when the value is unchanged, so assigning the current value
                // leaves the setting untouched.
                if (openExportFolderSetting.Value != value)
                {
                    openExportFolderSetting.Value = value;
                }
            }
        }

        private void RecordingsDirectoryChanged(IFolderBrowserControlViewModel browserControlViewModel)
        {
            Log.Info("ControlEvent - Export recordings directory changed to {0}", browserControlViewModel.Path);
            recordingsDirectorySetting.Value = browserControlViewModel.Path;
        }
    }
}
