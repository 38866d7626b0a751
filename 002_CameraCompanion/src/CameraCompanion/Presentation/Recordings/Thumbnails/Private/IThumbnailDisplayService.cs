namespace CameraCompanion.Recordings.Thumbnails
{
    using System;

    public interface IThumbnailDisplayService
    {
        event EventHandler<VideoInThumbnailsEventArgs> VideoInThumbnailsChanged;

        bool ShowVideoInThumbnails { get; set; }
    }
}
