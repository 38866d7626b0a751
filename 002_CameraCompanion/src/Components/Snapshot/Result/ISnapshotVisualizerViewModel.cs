/*
 * View model that can show an indication that a snapshot was taken to a path.
 */
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Snapshot.Result
{
    public interface ISnapshotVisualizerViewModel : IViewModelBase
    {
        void ShowSnapshotTakenIndication(string path);
    }
}
