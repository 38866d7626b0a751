using System;

namespace CameraCompanion.LiveView.Thumbnails.Private
{
    /// <summary>
    /// Whether the thumbnails of the live view show video, from the video-in-thumbnails setting.
    /// </summary>
    internal interface IThumbnailDisplayService
    {
        event EventHandler<VideoInThumbnailsEventArgs> VideoInThumbnailsChanged;

        bool ShowVideoInThumbnails { get; set; }
    }
}
