using System.Collections.Generic;
using Services.Components.Playback.Scheduling;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings.Timeline.Rendering
{
    /// <summary>
    /// Interface for calculating timeline drawing from recording clips.
    /// </summary>
    public interface IGeometryCalculator
    {
        /// <summary>
        /// Calculates the timeline drawing in geometry objects.
        /// </summary>
        /// <param name="recordings">The recording clips.</param>
        /// <param name="interval">The date and time interval to which recording clips should be calculated.</param>
        /// <param name="imageWidth">The image width.</param>
        /// <param name="imageHeight">The image height.</param>
        /// <returns>An enumerable of <see cref="RecordingGeometryData"/>.</returns>
        IEnumerable<RecordingGeometryData> CalculateGeometryData(IList<RecordingClip> recordings,
            DateTimeInterval interval,
            double imageWidth,
            double imageHeight);
    }
}
