using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;
using Common.System;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Schedules recording clips in <see cref="SortedSet{T}"/> sorted by priority.
    /// </summary>
    internal class RecordingScheduler : IRecordingScheduler
    {
        private readonly IRecordingClipComparer recordingClipComparer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingScheduler"/> class.
        /// </summary>
        public RecordingScheduler(IRecordingClipComparer recordingClipComparer)
        {
            this.recordingClipComparer = recordingClipComparer;
        }

        /// <summary>
        /// Schedule recording clips based on input recordings. Clips are scheduled in descending order based on quality and recording priority.
        /// </summary>
        /// <param name="cameraId">Camera Id.</param>
        /// <param name="recordings">Input recordings.</param>
        /// <param name="searchInterval">The interval to get recordings from.</param>
        /// <returns>Scheduled recording clips.</returns>
        public ScheduledRecordingClips ScheduleRecordings(CameraId cameraId, IEnumerable<Recording> recordings, DateTimeInterval searchInterval)
        {
            Parameter.RequiresNotNull(recordings, "ScheduleRecordings");
            Parameter.RequiresNotNull(searchInterval, "ScheduleRecordings");

            // A SortedSet keeps only one of the clips the comparer reports as equal, so such
            // duplicates never reach the scheduling loop.
            SortedSet<RecordingClip> clipsToSchedule = GetClipsToSchedule(recordings, searchInterval);

            var qualityClips = new List<RecordingClip>();
            var lowQualityClips = new List<RecordingClip>();
            var timelineClips = new List<RecordingClip>();

            // Each pass takes every clip that shares the start time of the first clip in set
            // order, then removes them all, so the set shrinks until the loop ends.
            while (clipsToSchedule.Any())
            {
                var overlappingRecordings = clipsToSchedule.Where(clip => clip.ClipStartTime == clipsToSchedule.First().ClipStartTime).ToList();

                // Every pass adds exactly one entry to each list, so the three lists stay the same
                // length and index-aligned. Schedule relies on this for its current index.
                ClipsToBeScheduled clipsToBeScheduled = RecordingClipComparer.GetClipsToBeScheduled(overlappingRecordings);
                qualityClips.Add(clipsToBeScheduled.HighestQualityClip);
                lowQualityClips.Add(clipsToBeScheduled.LowestQualityClip);
                timelineClips.Add(clipsToBeScheduled.HighestPriorityClip);

                foreach (RecordingClip overlappingClip in overlappingRecordings)
                {
                    // Removal goes through the set's comparer, so clips are found by comparer
                    // equality.
                    clipsToSchedule.Remove(overlappingClip);
                }
            }

            return new ScheduledRecordingClips(cameraId, searchInterval, qualityClips, lowQualityClips, timelineClips);
        }

        /// <summary>
        /// Gets recording clips based on inputed recordings.
        /// </summary>
        /// <param name="recordings">The inputed recordings.</param>
        /// <param name="searchInterval">The interval to get recordings from.</param>
        /// <returns>The clips to be scheduled.</returns>
        private SortedSet<RecordingClip> GetClipsToSchedule(IEnumerable<Recording> recordings, DateTimeInterval searchInterval)
        {
            var clipsToSchedule = new SortedSet<RecordingClip>(recordingClipComparer);

            // Every start and stop time becomes a cut point. Recordings 10:00–10:30 and
            // 10:15–10:45 give cuts at 10:00, 10:15, 10:30 and 10:45, so overlapping clips share
            // start times. The recordings sequence is enumerated more than once and must be
            // re-iterable.
            var startStopTimes = recordings
                .Select(recording => recording.StartTime)
                .Concat(recordings.Select(recording => recording.StopTime))
                .Distinct()
                .OrderBy(dateTime => dateTime.Ticks)
                .ToList();

            Log.Debug("Scheduling recordings in interval {0} - {1}", FormatDateTime(searchInterval.Start), FormatDateTime(searchInterval.End));

            foreach (var recording in recordings)
            {
                foreach (var clip in RecordingSplitter.GetClipsFromRecording(recording, startStopTimes, searchInterval))
                {
                    clipsToSchedule.Add(clip);
                }
            }

            return clipsToSchedule;
        }

        /// <summary>
        /// Formats a date time for dates in scheduling.
        /// </summary>
        /// <param name="dateTime">Date and time to be formatted.</param>
        /// <returns>Formatted date and time string.</returns>
        private static string FormatDateTime(DateTime dateTime)
        {
            // The invariant culture keeps the log format the same on every machine. Kind shows
            // whether a time is Utc, Local or Unspecified.
            return String.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} ({1})", dateTime, dateTime.Kind);
        }
    }
}
