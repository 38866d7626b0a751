using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// A schedule contains ordered recording clips that form the currently selected clip, together with an ordered list of the lowest quality recording clips, and an ordered list of the highest priority recording clips for timeline representation.
    /// Highest quality clips are the clips that should be played.
    /// Lowest quality clips are the clips that must exist in memory in all the ready players.
    /// Highest priority clips are the recordings to be visualized in the timeline UI.
    /// <see cref="SearchInterval"/> specifies the entire interval from where recordings are retrieved and scheduled.
    /// </summary>
    internal class Schedule : ISchedule
    {
        private readonly IList<RecordingClip> recordingClips;
        private readonly IList<RecordingClip> lowQualityClips;

        private int currentRecordingIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="Schedule"/> class.
        /// </summary>
        /// <param name="scheduledRecordings">Scheduled recordings.</param>
        public Schedule(ScheduledRecordingClips scheduledRecordings)
        {
            Parameter.RequiresNotNull(scheduledRecordings, ".ctor");

            CameraId = scheduledRecordings.CameraId;
            SearchInterval = scheduledRecordings.SearchInterval;

            // Both lists are read with the same currentRecordingIndex, so they must have equal
            // length and matching order.
            recordingClips = scheduledRecordings.RecordingClips.ToList();
            lowQualityClips = scheduledRecordings.LowQualityClips.ToList();
            // Joined timeline clips can be fewer than the scheduled clips, so they are not indexed
            // by currentRecordingIndex.
            TimelineClips = RecordingSplitter.JoinRecordingClipsForTimeline(scheduledRecordings.TimelineClips).ToList();
        }

        /// <summary>
        /// Gets the Unique Id of the camera that the recordings came from.
        /// </summary>
        public CameraId CameraId { get; private set; }

        /// <summary>
        /// Gets the entire interval from where recordings are retrieved and scheduled.
        /// </summary>
        public DateTimeInterval SearchInterval { get; private set; }

        /// <summary>
        /// Gets the timeline recording clips.
        /// </summary>
        public IList<RecordingClip> TimelineClips { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the position of the schedule is at the start of the first recording clip or not.
        /// </summary>
        public bool IsAtBeginning
        {
            get { return currentRecordingIndex == 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the position of the schedule is at the end of the last recording clip or not.
        /// </summary>
        public bool IsAtEnd
        {
            // With an empty schedule, Count is 0, so this is false, and CurrentRecordingClip
            // throws.
            get { return currentRecordingIndex + 1 == recordingClips.Count; }
        }

        /// <summary>
        /// Gets the current recording clip.
        /// </summary>
        public RecordingClip CurrentRecordingClip
        {
            // There is no bounds check. MoveNext past the last clip, or MovePrevious before the
            // first, makes this throw.
            get { return recordingClips[currentRecordingIndex]; }
        }

        /// <summary>
        /// Gets the current low quality recording clip.
        /// </summary>
        public RecordingClip CurrentLowQualityClip
        {
            get { return lowQualityClips[currentRecordingIndex]; }
        }

        /// <summary>
        /// Gets the start time that corresponds to the re-calculated start time
        /// of the recording that is currently being played back. Time is local time.
        /// </summary>
        public DateTime CurrentScheduledStartTime
        {
            get { return CurrentRecordingClip.ClipStartTime; }
        }

        /// <summary>
        /// Gets the stop time that corresponds to the re-calculated stop time
        /// of the recording that is currently being played back. Time is local time.
        /// </summary>
        public DateTime CurrentScheduledStopTime
        {
            get { return CurrentRecordingClip.ClipStopTime; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the position of the <see cref="Schedule"/> is currently recieving a stream or not.
        /// </summary>
        public bool IsPlayingCurrentRecording { get; set; }

        /// <summary>
        /// Move the schedule to a specific position in time.
        /// </summary>
        /// <param name="position">Time position.</param>
        public void MoveToPosition(DateTime position)
        {
            // The scan below only moves forward, so an earlier position restarts from the first
            // clip.
            if (position < CurrentRecordingClip.ClipStartTime)
            {
                Reset();
            }

            // Stop times are exclusive, so a position exactly at a clip's stop advances to the
            // next clip. The loop halts at the last clip even when the position lies beyond it.
            while (CurrentRecordingClip.ClipStopTime <= position && !IsAtEnd)
            {
                MoveNext();
            }
        }

        /// <summary>
        /// Move the position of the <see cref="Schedule"/> to the start of the next recording clip and calculate the new start and stop times.
        /// </summary>
        public void MoveNext()
        {
            // The new clip has not started streaming yet.
            IsPlayingCurrentRecording = false;
            currentRecordingIndex++;
        }

        /// <summary>
        /// Move the position of the <see cref="Schedule"/> to the start of the previous recording clip and calculate the new start and stop times.
        /// </summary>
        public void MovePrevious()
        {
            IsPlayingCurrentRecording = false;
            currentRecordingIndex--;
        }

        /// <summary>
        /// Resets the <see cref="Schedule"/> to the first recording.
        /// </summary>
        public void Reset()
        {
            IsPlayingCurrentRecording = false;
            currentRecordingIndex = 0;
        }

        /// <summary>
        /// Determines whether the specified date is within the interval of the current recording.
        /// </summary>
        /// <param name="position">The date to test, in timeline time.</param>
        /// <returns>true if the specified date is within the interval of the current recording; otherwise false.</returns>
        public bool IsPositionWithinCurrentRecording(DateTime position)
        {
            // Half-open interval: start is included and stop is excluded.
            return CurrentRecordingClip.ClipStartTime <= position && position < CurrentRecordingClip.ClipStopTime;
        }

        /// <summary>
        /// Determines whether the specified date is within the recording.
        /// </summary>
        /// <param name="position">The date to test, in timeline time.</param>
        /// <returns>true if the specified date is within the recording; otherwise false.</returns>
        public bool IsPositionWithinAnyRecording(DateTime position)
        {
            // Gaps between clips return false.
            return recordingClips.Any(recording => recording.ClipStartTime <= position && position < recording.ClipStopTime);
        }

        /// <summary>
        /// Get recording clips in an interval from the high quality recording clips.
        /// </summary>
        /// <param name="interval">Time interval.</param>
        public IEnumerable<RecordingClip> GetHighRecordingsWithinInterval(DateTimeInterval interval)
        {
            // Strict comparisons drop clips that only touch the interval's edges. Clips keep their
            // scheduled order.
            var chunks = recordingClips.Where(recording => recording.ClipStartTime < interval.End && recording.ClipStopTime > interval.Start).ToList();

            if (chunks.Any())
            {
                var firstChunk = chunks.First();
                // Only the outer chunks are trimmed to the interval. A single chunk is trimmed at
                // both ends, because the last-chunk check reads the replaced first element. A clip
                // 10:00–11:00 with interval 10:15–10:45 becomes 10:15–10:45.
                if (firstChunk.ClipStartTime < interval.Start)
                {
                    chunks[0] = new RecordingClip(firstChunk.Recording, interval.Start, firstChunk.ClipStopTime);
                }

                var lastChunk = chunks.Last();
                if (lastChunk.ClipStopTime > interval.End)
                {
                    chunks[chunks.Count - 1] = new RecordingClip(lastChunk.Recording, lastChunk.ClipStartTime, interval.End);
                }
            }

            return chunks;
        }
    }
}
