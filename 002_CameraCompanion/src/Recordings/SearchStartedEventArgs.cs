/*
 * Carries the start of a recording search to subscribers: one task per camera that completes with
 * that camera's RecordingSearchResult, plus a search time and the searched interval.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings
{
    public class SearchStartedEventArgs : EventArgs
    {
        public SearchStartedEventArgs(IDictionary<CameraId, Task<RecordingSearchResult>> searchResultTasks, DateTime searchTime, DateTimeInterval searchInterval)
        {
            this.SearchResultTasks = searchResultTasks;
            this.SearchTime = searchTime;
            this.SearchInterval = searchInterval;
        }

        /// <summary>
        /// Keys are camera IDs, so each camera has at most one result task.
        /// </summary>
        public IDictionary<CameraId, Task<RecordingSearchResult>> SearchResultTasks { get; private set; }

        public DateTime SearchTime { get; private set; }

        public DateTimeInterval SearchInterval { get; private set; }
    }
}
