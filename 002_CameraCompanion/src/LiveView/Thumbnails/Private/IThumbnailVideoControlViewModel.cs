using CameraCompanion.Media.Video;

namespace CameraCompanion.LiveView.Thumbnails.Private
{
    /// <summary>
    /// The video of a live view thumbnail: low quality, streaming while selected or while the thumbnails show video.
    /// </summary>
    internal interface IThumbnailVideoControlViewModel : IVideoControlViewModel
    {
        bool IsMultipleStreamsAllowed { get; }

        bool IsSelected { get; set; }

        bool IsShowingVideo { get; }
    }
}
