/*
 * Thumbnail playback item for one camera: it adds to the playback control the camera name, whether
 * video is showing, a play/pause command and an update from new camera data.
 */
namespace CameraCompanion.Recordings.Thumbnails.Private
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Cameras;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.Private;
    using System.Diagnostics.Contracts;
    using System.Windows.Input;

    internal interface IItemPlaybackControlViewModel : IPlaybackControlViewModel
    {
        string CameraName { get; }

        bool IsShowingVideo { get; }

        ICommand PlayPauseCommand { get; }

        void UpdateCamera(Camera updatedCamera);
    }
}
