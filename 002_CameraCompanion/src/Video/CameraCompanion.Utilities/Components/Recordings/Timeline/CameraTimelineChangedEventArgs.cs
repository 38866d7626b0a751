/*
 * Carries the camera, search interval and optional brush of a changed camera timeline; all three
 * are set once in the constructor and have private setters.
 */
using System;
using System.Windows.Media;
using Services.Components.Cameras;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings.Timeline
{
    public class CameraTimelineChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The brush is null when the caller omits it.
        /// </summary>
        public CameraTimelineChangedEventArgs(CameraId cameraId, DateTimeInterval searchInterval, Brush timelineBrush = null)
        {
            CameraId = cameraId;
            SearchInterval = searchInterval;
            TimelineBrush = timelineBrush;
        }

        public Brush TimelineBrush { get; private set; }

        public CameraId CameraId { get; private set; }

        public DateTimeInterval SearchInterval { get; private set; }
    }
}
