/*
 * Callback that receives the path of a completed snapshot.
 */
namespace CameraCompanion.Components.Snapshot
{
    public interface ISnapshotSubscriber
    {
        void SnapshotCompleted(string path);
    }
}
