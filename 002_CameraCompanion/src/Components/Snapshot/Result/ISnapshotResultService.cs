/*
 * Picks a result presenter for a visualizer based on whether the snapshot was taken successfully.
 */
namespace CameraCompanion.Components.Snapshot.Result
{
    public interface ISnapshotResultService
    {
        ISnapshotResultPresenter GetPresenter(ISnapshotVisualizerViewModel viewModel, bool isSuccessfullyTaken);
    }
}
