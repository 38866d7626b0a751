/*
 * Bundles a camera, a search status and the searched time interval into event data whose
 * properties are set only in the constructor and are read-only to callers.
 */
using System;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback
{
    public class SearchStatusEventArgs : EventArgs
    {
        public SearchStatusEventArgs(CameraId cameraId, SearchStatus searchStatus, DateTimeInterval searchInterval,
            SchedulerResult searchResultType = SchedulerResult.None)
        {
            CameraId = cameraId;
            SearchStatus = searchStatus;
            SearchInterval = searchInterval;
            // The scheduler result falls back to None when a caller omits it.
            SchedulerResult = searchResultType;
        }

        public CameraId CameraId { get; private set; }
        public SearchStatus SearchStatus { get; private set; }
        public DateTimeInterval SearchInterval { get; private set; }
        public SchedulerResult SchedulerResult { get; private set; }
    }
}
