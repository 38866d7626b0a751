using System;
using System.Collections.Generic;
using System.Windows.Media;
using Services.Components.Playback.Scheduling;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings.Timeline.Rendering
{
    /// <summary>
    /// Interface that exposes methods for rendering timeline drawings.
    /// </summary>
    public interface IImageJobProcessor
    {
        /// <summary>
        /// Renders image and places it onto an image brush.
        /// </summary>
        /// <param name="recordings">The recording clips.</param>
        /// <param name="interval">The date and time interval to which recordings should be calculated.</param>
        /// <param name="timelineWidth">The pixel width of the timeline image.</param>
        /// <returns>The image brush</returns>
        /// <exception cref="System.ArgumentNullException">recordings</exception>
        System.Threading.Tasks.Task<Brush> RenderBrushAsync(IList<RecordingClip> recordings,
            DateTimeInterval interval,
            int timelineWidth);
    }
}
