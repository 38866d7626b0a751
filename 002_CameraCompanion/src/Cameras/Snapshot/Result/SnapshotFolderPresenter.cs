using System.Diagnostics;
using Telvonex.Core.Logging;
using CameraCompanion.Components.Snapshot.Result;

namespace CameraCompanion.Cameras.Snapshot.Result
{
    /// <summary>
    /// Shows a snapshot taken by opening its folder in the file explorer with the file selected (when the open-folder
    /// setting is on).
    /// </summary>
    class SnapshotFolderPresenter : ISnapshotResultPresenter
    {
        public void ShowResult(string snapshotPath)
        {
            Log.Info("Opening the snapshot folder of {0}", snapshotPath);
            Process.Start(new ProcessStartInfo("explorer.exe", "/select,\"" + snapshotPath + "\"") { UseShellExecute = true });
        }
    }
}
