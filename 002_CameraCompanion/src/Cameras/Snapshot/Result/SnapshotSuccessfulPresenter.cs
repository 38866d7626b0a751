/*
 * Reports a successful snapshot by telling the visualizer view model to show its snapshot-taken
 * indication for the saved file path.
 */
using CameraCompanion.Components.Snapshot.Result;

namespace CameraCompanion.Cameras.Snapshot.Result
{
    class SnapshotSuccessfulPresenter : ISnapshotResultPresenter
    {
        private readonly ISnapshotVisualizerViewModel viewModelBase;

        public SnapshotSuccessfulPresenter(ISnapshotVisualizerViewModel viewModelBase)
        {
            this.viewModelBase = viewModelBase;
        }

        public void ShowResult(string snapshotPath)
        {
            viewModelBase.ShowSnapshotTakenIndication(snapshotPath);
        }
    }
}
