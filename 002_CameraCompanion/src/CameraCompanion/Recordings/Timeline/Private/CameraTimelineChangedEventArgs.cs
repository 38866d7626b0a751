namespace CameraCompanion.Recordings.Timeline.Private
{
    using System;
    using System.Windows.Media;

    using Cameras;

    /// <summary>
    /// Carries the camera and search interval of a timeline change; all values are set once in the
    /// constructor.
    /// </summary>
    internal class CameraTimelineChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates an instance of this class
        /// </summary>
        /// <param name="cameraId">Camera ID</param>
        /// <param name="searchInterval">Search interval</param>
        /// <param name="timelineBrush">Timeline brush</param>
        public CameraTimelineChangedEventArgs(CameraId cameraId, DateTimeInterval searchInterval, Brush timelineBrush = null)
        {
            CameraId = cameraId;
            SearchInterval = searchInterval;
            // Stays null when no brush is given, so handlers must allow for a missing brush.
            TimelineBrush = timelineBrush;
        }

        public Brush TimelineBrush { get; private set; }

        public CameraId CameraId { get; private set; }

        public DateTimeInterval SearchInterval { get; private set; }
    }
}
