/*
 * Turns recording clips into pixel rectangles for a timeline image. The public method derives one
 * pixels-per-second scale from the interval and image width. The private helper then trims each
 * clip to the interval and places it horizontally at full image height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using Services.Components.Playback.Scheduling;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings.Timeline.Rendering
{
    public class GeometryCalculator : IGeometryCalculator
    {
        private const int MinRecordingWidth = 1;

        public IEnumerable<RecordingGeometryData> CalculateGeometryData(
            IList<RecordingClip> recordings, DateTimeInterval interval, double imageWidth, double imageHeight)
        {
            Parameter.RequiresNotNull(recordings);
            Parameter.RequiresNotNull(interval);
            Parameter.Requires(imageWidth > 0);
            Parameter.Requires(imageHeight > 0);

            // Pixels per second: a 600-pixel image over a 60-second interval gives 10, so a clip
            // starting 5 seconds in lands at x = 50.
            var timeScale = imageWidth / (interval.End - interval.Start).TotalSeconds;

            // Select is deferred, so clips are mapped only when the caller enumerates the result.
            return recordings
                .Select(recording => CalculateGeometryData(interval, timeScale, interval.End, recording, imageHeight));
        }

        private static RecordingGeometryData CalculateGeometryData(
            DateTimeInterval interval, double timeScale, DateTime end, RecordingClip recording, double imageHeight)
        {
            var clipStartTime = Compare.Max(interval.Start, recording.ClipStartTime);
            var clipEndTime = Compare.Min(end, recording.ClipStopTime);

            var x = (clipStartTime - interval.Start).TotalSeconds * timeScale;
            // A 0.05-second clip at that scale would be 0.5 pixels wide, so the one-pixel floor
            // keeps it visible; Ceiling then rounds any partial width up.
            var width = Math.Max((clipEndTime - clipStartTime).TotalSeconds * timeScale, MinRecordingWidth);

            return new RecordingGeometryData(
                Math.Round(x),
                Math.Ceiling(width),
                imageHeight,
                recording.RecordingCategory);
        }
    }
}
