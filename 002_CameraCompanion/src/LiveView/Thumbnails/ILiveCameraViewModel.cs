using CameraCompanion.Cameras;
using CameraCompanion.Media.Video;

namespace CameraCompanion.LiveView.Thumbnails
{
    /// <summary>
    /// A camera of the live view's camera list with the video of its thumbnail.
    /// </summary>
    internal interface ILiveCameraViewModel
    {
        Camera Camera { get; set; }

        bool IsSelected { get; set; }

        string CameraName { get; }

        IVideoControlViewModel Video { get; }

        void StartStreaming();

        void StopStreaming();
    }
}
