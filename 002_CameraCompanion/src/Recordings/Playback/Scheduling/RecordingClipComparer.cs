using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Orders recording clips by start time and, among clips that start together, the highest quality and priority first
    /// (<see cref="RecordingComparer"/>); picks the clips to schedule among clips that start together.
    /// </summary>
    internal class RecordingClipComparer : IRecordingClipComparer
    {
        /// <summary>
        /// Gets the clip to play (highest quality), the clip the ready players keep (lowest quality) and the clip the timeline
        /// shows (highest priority) among clips that start at the same time.
        /// </summary>
        public static ClipsToBeScheduled GetClipsToBeScheduled(IList<RecordingClip> overlappingClips)
        {
            Parameter.RequiresNotNull(overlappingClips, "GetClipsToBeScheduled");
            Parameter.Requires(overlappingClips.Any(), "GetClipsToBeScheduled");

            var recordings = overlappingClips.Select(clip => clip.Recording).ToList();
            var highestQuality = RecordingComparer.GetHighestQualityRecording(recordings);
            var lowestQuality = RecordingComparer.GetLowestQualityRecording(recordings);
            var highestPriority = RecordingComparer.GetHighestPriorityRecording(recordings);

            return new ClipsToBeScheduled(
                overlappingClips.First(clip => clip.Recording == highestQuality),
                overlappingClips.First(clip => clip.Recording == lowestQuality),
                overlappingClips.First(clip => clip.Recording == highestPriority));
        }

        public int Compare(RecordingClip x, RecordingClip y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            var comparison = x.ClipStartTime.CompareTo(y.ClipStartTime);
            if (comparison != 0)
            {
                return comparison;
            }

            if (!ReferenceEquals(x.Recording, y.Recording))
            {
                // The better recording first: the highest quality one, and the highest priority one among equal quality.
                if (!RecordingComparer.AreRecordingsOfEqualQuality(x.Recording, y.Recording))
                {
                    return RecordingComparer.GetHighestQualityRecording(new[] { x.Recording, y.Recording }) == x.Recording ? -1 : 1;
                }

                var higherPriority = RecordingComparer.GetHighestPriorityRecording(new[] { x.Recording, y.Recording });
                if (higherPriority == RecordingComparer.GetHighestPriorityRecording(new[] { y.Recording, x.Recording }))
                {
                    return higherPriority == x.Recording ? -1 : 1;
                }
            }

            comparison = x.ClipStopTime.CompareTo(y.ClipStopTime);
            if (comparison != 0)
            {
                return comparison;
            }

            return string.CompareOrdinal(x.RecordingId, y.RecordingId);
        }
    }
}
