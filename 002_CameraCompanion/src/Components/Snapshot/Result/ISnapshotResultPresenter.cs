/*
 * Shows the outcome of a snapshot for the given file path.
 */
namespace CameraCompanion.Components.Snapshot.Result
{
    public interface ISnapshotResultPresenter
    {
        void ShowResult(string snapshotPath);
    }
}
