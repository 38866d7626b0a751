using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using CameraCompanion.Recordings.Timeline;
using Common.System;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Recording splitter.
    /// </summary>
    internal static class RecordingSplitter
    {
        /// <summary>
        /// Splits recordings into recording clips in order to be able to display an accurate recording status.
        /// </summary>
        /// <param name="recording">The recording.</param>
        /// <param name="startStopTimes">All distinct start and stop times among all the recordings</param>
        /// <param name="searchInterval">Interval from where to get recordings.</param>
        /// <returns>List of recording clips from the recording.</returns>
        public static IEnumerable<RecordingClip> GetClipsFromRecording(Recording recording, IEnumerable<DateTime> startStopTimes, DateTimeInterval searchInterval)
        {
            // The recording is clipped to the search interval and cut at every start/stop time
            // strictly inside it. startStopTimes must be ascending, since an unordered or repeated
            // time gives backward or zero-length clips. Example: recording 10:00–10:30, interval
            // 10:05–11:00 and times 10:10 and 10:20 give 10:05–10:10, 10:10–10:20 and 10:20–10:30.
            Parameter.RequiresNotNull(recording, "GetClipsFromRecording");
            Parameter.RequiresNotNull(startStopTimes, "GetClipsFromRecording");
            Parameter.Requires(startStopTimes.Any(), "GetClipsFromRecording");
            Parameter.RequiresNotNull(searchInterval, "GetClipsFromRecording");

            var clips = new List<RecordingClip>();

            DateTime startTime = Compare.Max(recording.StartTime, searchInterval.Start);
            DateTime endTime = Compare.Min(recording.StopTime, searchInterval.End);

            // With no overlap between the recording and the search interval, an empty list is
            // returned.
            if (startTime < endTime)
            {
                // Strict comparisons skip times that fall on the clip bounds, which would
                // otherwise add zero-length clips.
                IEnumerable<DateTime> timeStartStopTimesInsideSearchInterval = startStopTimes.Where(startStopTime => startStopTime > startTime && startStopTime < endTime);

                DateTime clipStartTime = startTime;
                foreach (var clipStopTime in timeStartStopTimesInsideSearchInterval)
                {
                    clips.Add(new RecordingClip(recording, clipStartTime, clipStopTime));
                    clipStartTime = clipStopTime;
                }
                clips.Add(new RecordingClip(recording, clipStartTime, endTime));
            }

            return clips;
        }

        /// <summary>
        /// Trims overlapping (overlapping time) recordings so they have a unique stop/start time (no overlapping time).
        /// </summary>
        /// <returns>Trimmed recordings.</returns>
        public static IEnumerable<Recording> TrimOverlappingRecordings(IEnumerable<Recording> recordings)
        {
            Parameter.RequiresNotNull(recordings, "TrimOverlappingRecordings");

            // Near-duplicates are dropped first. Otherwise one would trim its twin down to the
            // sub-threshold gap between their start times.
            var sortedRecordings = TrimAlmostPerfectlyOverlappingRecordings(recordings).OrderBy(recording => recording.StartTime);
            var newRecordings = new List<Recording>();

            foreach (var recording in sortedRecordings)
            {
                // The stop time becomes the start of the earliest later recording of the same
                // quality and category that starts inside this one and runs past its end. Example:
                // A 10:00–10:30 and B 10:20–10:50 give A 10:00–10:20. A recording that lies wholly
                // inside another is left as it is.
                var earliestOverlappingRecording = GetEarliestOverlappingRecording(sortedRecordings, recording);

                newRecordings.Add(earliestOverlappingRecording == null ? recording : recording.WithStopTime(earliestOverlappingRecording.StartTime));
            }

            return newRecordings;
        }

        /// <summary>
        /// Trim the recording clips.
        /// OBS! It removes short clips based on clips from low quality recordings.
        /// </summary>
        /// <param name="scheduledRecordingClips">Scheduled recordings.</param>
        /// <returns>Scheduled recordings with trimmed clips.</returns>
        public static ScheduledRecordingClips TrimRecordingClips(ScheduledRecordingClips scheduledRecordingClips)
        {
            Parameter.RequiresNotNull(scheduledRecordingClips, "TrimRecordingClips");
            Parameter.Requires(scheduledRecordingClips.RecordingClips.Any(), "TrimRecordingClips");
            Parameter.Requires(scheduledRecordingClips.LowQualityClips.Any(), "TrimRecordingClips");
            Parameter.Requires(scheduledRecordingClips.TimelineClips.Any(), "TrimRecordingClips");

            var trimmedRecordingClips = new List<RecordingClip>(scheduledRecordingClips.RecordingClips);
            var trimmedLowClips = new List<RecordingClip>(scheduledRecordingClips.LowQualityClips);
            var trimmedTimelineClips = new List<RecordingClip>(scheduledRecordingClips.TimelineClips);

            // FindShortClips returns a materialized list. This makes removing from
            // trimmedRecordingClips inside the loop allowed, and the neighbour checks still see
            // the untrimmed list.
            foreach (RecordingClip shortClip in FindShortClips(trimmedRecordingClips))
            {
                // First throws when no low-quality clip starts at the same time, so the three
                // lists must stay aligned by start time.
                RecordingClip lowClip = trimmedLowClips.First(lowClip => lowClip.ClipStartTime == shortClip.ClipStartTime);
                // A clip is dropped only when the short clip comes from the low-quality recording
                // itself. The matching timeline clip is removed too, which keeps all three lists
                // aligned.
                if (lowClip.RecordingId == shortClip.RecordingId)
                {
                    RecordingClip timelineClip = trimmedTimelineClips.First(timelineClip => timelineClip.ClipStartTime == shortClip.ClipStartTime);

                    trimmedRecordingClips.Remove(shortClip);
                    trimmedLowClips.Remove(lowClip);
                    trimmedTimelineClips.Remove(timelineClip);
                }
            }

            return new ScheduledRecordingClips(scheduledRecordingClips.CameraId, scheduledRecordingClips.SearchInterval, trimmedRecordingClips, trimmedLowClips, trimmedTimelineClips);
        }

        /// <summary>
        /// Join clips in recording clip list for timeline representation.
        /// </summary>
        /// <param name="recordingClips">List of recording clips.</param>
        /// <returns>List of joined recording clips.</returns>
        public static IEnumerable<RecordingClip> JoinRecordingClipsForTimeline(IEnumerable<RecordingClip> recordingClips)
        {
            Parameter.RequiresNotNull(recordingClips, "JoinRecordingClipsForTimeline");
            Parameter.Requires(recordingClips.Any(), "JoinRecordingClipsForTimeline");

            IList<RecordingClip> clips = recordingClips.ToList();
            IList<RecordingClip> joinedClips = new List<RecordingClip>();

            // The merged clip is written back into clips[i], so a run of contiguous clips from the
            // same recording folds into one. Example: A 0–5, A 5–8 and B 8–9 give A 0–8 and B 8–9.
            for (int i = 1; i < clips.Count; i++)
            {
                var first = clips[i - 1];
                var second = clips[i];

                if (second.ClipStartTime.Equals(first.ClipStopTime) && second.Recording.Equals(first.Recording))
                {
                    clips[i] = new RecordingClip(first.Recording, first.ClipStartTime, second.ClipStopTime);
                }
                else
                {
                    joinedClips.Add(first);
                }
            }

            // The loop never adds the last entry, so it is added here; a single clip comes back
            // unchanged.
            joinedClips.Add(clips[clips.Count - 1]);

            return joinedClips;
        }

        /// <summary>
        /// Trims recordings that are almost identical.
        /// </summary>
        /// <returns>Trimmed recordings.</returns>
        private static IEnumerable<Recording> TrimAlmostPerfectlyOverlappingRecordings(IEnumerable<Recording> recordings)
        {
            var uniqueRecordings = new List<Recording>();

            // Keeps the first recording of each near-duplicate group, in input order.
            foreach (var recording in recordings)
            {
                if (!uniqueRecordings.Any(r => IsAlmostPerfectlyOverlappingWith(r, recording)))
                {
                    uniqueRecordings.Add(recording);
                }
            }

            return uniqueRecordings;
        }

        /// <summary>
        /// Get the earliest overlapping recording of a recording, if any.
        /// </summary>
        /// <param name="sortedRecordings">Recordings sorted by starting time.</param>
        /// <param name="recording">Recording to find an overlapping recording for.</param>
        /// <returns>The earliest overlapping recording, or null.</returns>
        private static Recording GetEarliestOverlappingRecording(IEnumerable<Recording> sortedRecordings, Recording recording)
        {
            return sortedRecordings.FirstOrDefault(otherRecording =>
                otherRecording.StartTime > recording.StartTime
                && otherRecording.StartTime < recording.StopTime
                && otherRecording.StopTime > recording.StopTime
                && RecordingComparer.AreRecordingsOfEqualQuality(recording, otherRecording)
                && otherRecording.RecordingCategory == recording.RecordingCategory);
        }

        /// <summary>
        /// Finds clips that are shorter than limit and is located between two clips.
        /// </summary>
        /// <param name="clips">Clips.</param>
        /// <returns>Clips that are shorter than limit and are between two clips.</returns>
        private static IEnumerable<RecordingClip> FindShortClips(IList<RecordingClip> clips)
        {
            // A clip at the start or end of a run lacks a neighbour on one side, so it is never
            // reported.
            return clips.Where(clip =>
            {
                bool clipIsShorterThanLimit = clip.ClipLength < ShortClipLengthLimit;
                return clipIsShorterThanLimit
                    && clips.Contains(nextClip => nextClip.ClipStartTime == clip.ClipStopTime)
                    && clips.Contains(previousClip => previousClip.ClipStopTime == clip.ClipStartTime);
            }).ToList();
        }

        /// <summary>
        /// Returns whether there is a recording which starts and stops within limit of another.
        /// </summary>
        /// <param name="source">First recording.</param>
        /// <param name="other">Second record.</param>
        /// <returns>True, if other is almost perfectly overlapping.</returns>
        private static bool IsAlmostPerfectlyOverlappingWith(this Recording source, Recording other)
        {
            var startTimeDistance = source.StartTime - other.StartTime;
            var stopTimeDistance = source.StopTime - other.StopTime;
            // Both ends must lie within 300 ms, with the same category and quality. Example:
            // 10:00:00.000–10:05:00.000 and 10:00:00.200–10:05:00.250 match.
            return startTimeDistance.Duration() < RecordingEqualityThreshold
                   && stopTimeDistance.Duration() < RecordingEqualityThreshold
                   && source.RecordingCategory == other.RecordingCategory
                   && RecordingComparer.AreRecordingsOfEqualQuality(source, other);
        }

        /// <summary>
        /// Clips under 10 seconds that sit between two others are candidates for removal.
        /// </summary>
        private static readonly TimeSpan ShortClipLengthLimit = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan RecordingEqualityThreshold = TimeSpan.FromMilliseconds(300);
    }
}
