/*
 * Maps recording clips onto pixel rectangles for a timeline image. A pixels-per-second scale comes
 * from the interval length and image width, and each clip is clipped to the interval and turned
 * into a rounded x position and a width.
 */
namespace CameraCompanion.Recordings.Timeline.Private.Rendering
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Telvonex.Core.Contracts;

    using CameraCompanion.Recordings.Playback.Scheduling;

    internal class GeometryCalculator : IGeometryCalculator
    {
        private const int MinRecordingWidth = 1;

        public IEnumerable<RecordingGeometryData> CalculateGeometryData(
            IList<RecordingClip> recordings,
            DateTimeInterval interval,
            double imageWidth,
            double imageHeight)
        {
            Parameter.RequiresNotNull(recordings);
            Parameter.RequiresNotNull(interval);
            Parameter.Requires(imageWidth > 0.0);
            Parameter.Requires(imageHeight > 0.0);

            // Pixels per second; e.g. a 100 s interval on a 500 px image gives 5.
            double timeScale = imageWidth / (interval.End - interval.Start).TotalSeconds;

            // Select is deferred, so the clips are measured when the result is enumerated, not
            // during this call.
            return recordings.Select(recording => CalculateGeometryData(interval, timeScale, interval.End, recording, imageHeight));
        }

        private static RecordingGeometryData CalculateGeometryData(
            DateTimeInterval interval,
            double timeScale,
            DateTime end,
            RecordingClip recording,
            double imageHeight)
        {
            var recStart = global::Common.System.Compare.Max(interval.Start, recording.ClipStartTime);
            var recEnd = global::Common.System.Compare.Min(end, recording.ClipStopTime);
            var xPos = (recStart - interval.Start).TotalSeconds * timeScale;
            // A short clip is raised to one pixel; e.g. 0.1 s at 5 px/s is 0.5, raised to 1. A
            // clip from 20 s to 30 s after the interval start gives x 100 and width 50.
            var width = Math.Max((recEnd - recStart).TotalSeconds * timeScale, MinRecordingWidth);

            return new RecordingGeometryData(Math.Round(xPos), Math.Ceiling(width), imageHeight, recording.RecordingCategory);
        }
    }
}
