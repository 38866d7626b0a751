/*
 * Reports a failed snapshot with an OK-only warning message box owned by the host view model,
 * using the failure text and title from resources. The snapshot path is ignored.
 */
using System.Windows;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.Components.Snapshot.Result;

namespace CameraCompanion.Cameras.Snapshot.Result
{
    class SnapshotFailedPresenter : ISnapshotResultPresenter
    {
        private readonly IViewService viewService;
        private readonly IViewModelBase host;

        public SnapshotFailedPresenter(IViewService viewService, IViewModelBase host)
        {
            this.viewService = viewService;
            this.host = host;
        }

        public void ShowResult(string snapshotPath)
        {
            viewService.ShowMessageBox(host, Resources.CameraControl_SnapshotFailed, Resources.CameraControl_SnapshotTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
