/*
 * Holds the show-video-in-thumbnails flag alongside a VideoInThumbnailsChanged event.
 */
namespace CameraCompanion.Recordings.Thumbnails
{
    using System;
    using CameraCompanion.LiveView.Thumbnails.Private;

    internal interface IThumbnailDisplayService
    {
        event EventHandler<VideoInThumbnailsEventArgs> VideoInThumbnailsChanged;

        bool ShowVideoInThumbnails { get; set; }
    }
}
