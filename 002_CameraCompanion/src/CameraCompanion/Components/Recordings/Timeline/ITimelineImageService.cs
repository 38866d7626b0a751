using System;

namespace CameraCompanion.Components.Recordings.Timeline
{
    /// <summary>
    /// Interface that provides <see cref="System.Windows.Media.Imaging.RenderTargetBitmap"/> for timeline ruler and <see cref="System.Windows.Media.ImageBrush"/> for camera timelines.
    /// </summary>
    public interface ITimelineImageService
    {
        /// <summary>
        /// Raised when camera timeline has changed.
        /// </summary>
        event EventHandler<CameraTimelineChangedEventArgs> CameraTimelineChanged;

        /// <summary>
        /// Reports the new timeline width.
        /// </summary>
        /// <param name="timelineWidth">Width of the timeline.</param>
        void ReportNewTimelineWidth(double timelineWidth);
    }
}
