using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Gets the high/low quality from a list of recordings.
    /// </summary>
    internal static class RecordingComparer
    {
        /// <summary>
        /// Returns whether the two recordings are of equal quality.
        /// </summary>
        /// <param name="x">First recording.</param>
        /// <param name="y">Second recording.</param>
        /// <returns>True if video stream recording resolutions and frame rates are equal.</returns>
        public static bool AreRecordingsOfEqualQuality(Recording x, Recording y)
        {
            // Quality compares pixel count, not shape, so 1920x1080 and 1080x1920 (both 2,073,600
            // pixels) at the same frame rate count as equal.
            return CompareQuality(x, y) == 0;
        }

        /// <summary>
        /// Get the highest quality recording from a set of recordings.
        /// </summary>
        /// <param name="recordings">List of recordings.</param>
        /// <returns>The highest quality recording, which is a recording that has the highest resolution and frame rate.</returns>
        public static Recording GetHighestQualityRecording(IEnumerable<Recording> recordings)
        {
            // Aggregate without a seed throws InvalidOperationException on an empty sequence. A
            // single recording is returned as is, without the null check in the pairwise overload.
            return recordings.Aggregate(GetHighestQualityRecording);
        }

        /// <summary>
        /// Get the lowest quality recording from a set of recordings.
        /// </summary>
        /// <param name="recordings">List of recordings.</param>
        /// <returns>The lowest quality recording.</returns>
        public static Recording GetLowestQualityRecording(IEnumerable<Recording> recordings)
        {
            return recordings.Aggregate(GetLowestQualityRecording);
        }

        /// <summary>
        /// Get the highest priority recording from a set of recordings.
        /// </summary>
        /// <param name="recordings">List of recordings.</param>
        /// <returns>The highest priority recording</returns>
        public static Recording GetHighestPriorityRecording(IEnumerable<Recording> recordings)
        {
            // Ties keep the earlier recording, so with equal priorities the first one in the
            // sequence wins.
            return recordings.Aggregate(GetHighestPriorityRecording);
        }

        /// <summary>
        /// Get the recording that has the highest quality between two recordings.
        /// </summary>
        /// <param name="x">First recording.</param>
        /// <param name="y">Second recording.</param>
        /// <returns>The recording that has the highest quality.</returns>
        private static Recording GetHighestQualityRecording(Recording x, Recording y)
        {
            Parameter.RequiresNotNull(x, "GetHighestQualityRecording");
            Parameter.RequiresNotNull(y, "GetHighestQualityRecording");

            var resolutionComparsion = CompareQuality(x, y);
            if (resolutionComparsion == 0)
            {
                // Equal quality is decided by category priority, so the result does not depend on
                // argument order unless the priorities also match.
                return GetHighestPriorityRecording(x, y);
            }

            // A positive comparison means x has the higher quality.
            return resolutionComparsion < 0 ? y : x;
        }

        /// <summary>
        /// Get the recording that has the lowest quality between two recordings.
        /// </summary>
        /// <param name="x">First recording.</param>
        /// <param name="y">Second recording.</param>
        /// <returns>The recording that has the lowest quality.</returns>
        private static Recording GetLowestQualityRecording(Recording x, Recording y)
        {
            Parameter.RequiresNotNull(x, "GetLowestQualityRecording");
            Parameter.RequiresNotNull(y, "GetLowestQualityRecording");

            var resolutionComparsion = CompareQuality(x, y);
            if (resolutionComparsion == 0)
            {
                // A tie goes to the higher priority here too, the same as when picking the highest
                // quality.
                return GetHighestPriorityRecording(x, y);
            }

            return resolutionComparsion < 0 ? x : y;
        }

        /// <summary>
        /// Get the recording with highest priority.
        /// </summary>
        /// <param name="x">First recording.</param>
        /// <param name="y">Second recording.</param>
        /// <returns>The recording with highest priority.</returns>
        private static Recording GetHighestPriorityRecording(Recording x, Recording y)
        {
            var comparison = ComparePriority(x, y);
            // A lower number from GetPriority means a higher priority. Zero keeps x.
            return comparison <= 0 ? x : y;
        }

        /// <summary>
        /// Compare quality of two recordings.
        /// </summary>
        /// <param name="x">First recording.</param>
        /// <param name="y">Second recording.</param>
        /// <returns>A positive number if x has highest quality and negative if y has highest quality. Zero if they are of equal quality.</returns>
        private static int CompareQuality(Recording x, Recording y)
        {
            Parameter.RequiresNotNull(x, "CompareQuality");
            Parameter.RequiresNotNull(y, "CompareQuality");

            // Pixel count, e.g. 1280 * 720 = 921,600.
            var resolution1 = x.Height * x.Width;
            var resolution2 = y.Height * y.Width;
            // Frame rate only matters when pixel counts are equal, so any larger resolution beats
            // any frame rate.
            return resolution1 == resolution2 ? x.FrameRate.CompareTo(y.FrameRate) : resolution1.CompareTo(resolution2);
        }

        /// <summary>
        /// Compare priorities of two recordings.
        /// </summary>
        /// <param name="x">First recording.</param>
        /// <param name="y">Second recording.</param>
        /// <returns>A negative number if x has highest priority, and a positive number if y has highest priority. Zero if they have equal priority.</returns>
        private static int ComparePriority(Recording x, Recording y)
        {
            Parameter.RequiresNotNull(x, "ComparePriority");
            Parameter.RequiresNotNull(y, "ComparePriority");

            var priorityX = GetPriority(x);
            var priorityY = GetPriority(y);
            return priorityX.CompareTo(priorityY);
        }

        /// <summary>
        /// Get the priority of the recording from its recording category.
        /// </summary>
        /// <param name="recording">The recording.</param>
        /// <returns>Recording priority.</returns>
        private static int GetPriority(Recording recording)
        {
            // Motion ranks above Continuous, which ranks above Low. Any other category maps to 0
            // and ranks above all three.
            switch (recording.RecordingCategory)
            {
                case RecordingCategory.Motion:
                    return 1;
                case RecordingCategory.Continuous:
                    return 2;
                case RecordingCategory.Low:
                    return 3;
                default:
                    return 0;
            }
        }
    }
}
