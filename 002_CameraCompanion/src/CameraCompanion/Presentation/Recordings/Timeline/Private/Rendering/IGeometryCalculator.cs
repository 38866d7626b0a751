/*
 * Computes geometry data for recording clips within a time interval, for an image of a given width
 * and height.
 */
namespace CameraCompanion.Recordings.Timeline.Private.Rendering
{
    using CameraCompanion.Recordings.Playback.Scheduling;
    using System.Collections.Generic;

    internal interface IGeometryCalculator
    {
        IEnumerable<RecordingGeometryData> CalculateGeometryData(IList<RecordingClip> recordings, DateTimeInterval interval, double imageWidth, double imageHeight);
    }
}
