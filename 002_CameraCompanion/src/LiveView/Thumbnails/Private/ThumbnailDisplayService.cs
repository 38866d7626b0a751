namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using CameraCompanion.Recordings.Playback;
    using System;

    /// <summary>
    ///     A service for displaying video in thumbnails on the LiveView and Playback page.
    /// </summary>
    [SingleInstance]
    internal class ThumbnailDisplayService : IThumbnailDisplayService, Recordings.Thumbnails.IThumbnailDisplayService
    {
        private readonly IShowVideoInThumbnailsSetting showVideoInThumbnailsSetting;

        /// <summary>
        ///     Creates a new instance of the <see cref="ThumbnailDisplayService" /> class.
        /// </summary>
        /// <param name="showVideoInThumbnailsSetting">The show video in thumbnails setting.</param>
        public ThumbnailDisplayService(IShowVideoInThumbnailsSetting showVideoInThumbnailsSetting)
        {
            this.showVideoInThumbnailsSetting = showVideoInThumbnailsSetting;
        }

        /// <summary>
        ///     Raised when the display state changes.
        /// </summary>
        public event EventHandler<VideoInThumbnailsEventArgs> VideoInThumbnailsChanged;

        /// <summary>
        ///     Gets or sets if video should be shown in the thumbnails (true) or not (false).
        /// </summary>
        public bool ShowVideoInThumbnails
        {
            get
            {
                // The value is read from the setting on every access, so a change made through
                // either interface is seen by both.
                return this.showVideoInThumbnailsSetting.Value;
            }

            set
            {
                bool currentValue = this.ShowVideoInThumbnails;

                // The setting is saved and the event raised only on an actual change. Repeated
                // identical sets therefore do not stop or restart streams.
                if (value != currentValue)
                {
                    Log.Info($"ControlEvent - Show video in thumbnails set to {value}");
                    this.showVideoInThumbnailsSetting.Value = value;
                    this.OnVideoInThumbnailsChanged(value);
                }
            }
        }

        /// <summary>
        ///     Raises the <see cref="VideoInThumbnailsChanged" /> event.
        /// </summary>
        /// <param name="isShowingVideo">If video is shown in the thumbnails (true) or not (false).</param>
        private void OnVideoInThumbnailsChanged(bool isShowingVideo)
        {
            // The event arguments carry the new value, so handlers do not need to read this
            // property back.
            this.RaiseEvent(this.VideoInThumbnailsChanged, new VideoInThumbnailsEventArgs(isShowingVideo));
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T e)
            where T : EventArgs
        {
            handler?.Invoke(this, e);
        }
    }
}
