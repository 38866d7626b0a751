/*
 * Asynchronously renders recording clips within a time interval into a WPF Brush for the given
 * timeline width.
 */
namespace CameraCompanion.Recordings.Timeline.Private.Rendering
{
    using CameraCompanion.Recordings.Playback.Scheduling;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Media;

    internal interface IImageJobProcessor
    {
        Task<Brush> RenderBrushAsync(IList<RecordingClip> recordings, DateTimeInterval interval, int timelineWidth);
    }
}
