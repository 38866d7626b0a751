/*
 * Accepts reports of the timeline width and exposes a CameraTimelineChanged event.
 */
namespace CameraCompanion.Recordings.Timeline.Private
{
    using System;

    internal interface ITimelineImageService
    {
        event EventHandler<CameraTimelineChangedEventArgs> CameraTimelineChanged;

        void ReportNewTimelineWidth(double timelineWidth);
    }
}
