using System.Collections.Generic;
using System.Windows.Media;
using Services.Components.Playback.Scheduling;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings.Timeline.Rendering
{
    /// <summary>
    /// Defines the timeline renderer interface.
    /// </summary>
    public interface ITimelineRenderer
    {
        /// <summary>
        /// Renders the image for the timeline.
        /// </summary>
        /// <param name="recordings">The recording clips.</param>
        /// <param name="interval">The date and time interval to which recordings should be rendered.</param>
        /// <param name="timelineWidth">The width to which recordings should be rendered.</param>
        /// <returns>The image brush.</returns>
        System.Threading.Tasks.Task<Brush> RenderTimelineAsync(IList<RecordingClip> recordings,
            DateTimeInterval interval,
            int timelineWidth);
    }
}
