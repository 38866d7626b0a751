namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;

    /// <summary>
    ///     Video in thumbnails event arguments.
    /// </summary>
    internal class VideoInThumbnailsEventArgs : EventArgs
    {
        /// <summary>
        ///     Creates a new instance of the <see cref="VideoInThumbnailsEventArgs" /> class.
        /// </summary>
        /// <param name="isShowingVideo">If video is shown in the thumbnails (true) or not (false).</param>
        public VideoInThumbnailsEventArgs(bool isShowingVideo)
        {
            // Holds the new value of the setting, so handlers can act on it directly instead of
            // reading the service back.
            this.IsShowingVideo = isShowingVideo;
        }

        /// <summary>
        ///     Gets if video is shown in the thumbnails (true) or not (false).
        /// </summary>
        public bool IsShowingVideo { get; }
    }
}
