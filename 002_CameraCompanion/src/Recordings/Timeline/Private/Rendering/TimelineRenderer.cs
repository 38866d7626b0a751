/*
 * Turns a camera's recording clips into a brush for the timeline. The geometry calculator places
 * the clips across the width on a thread-pool thread; the rectangles are then drawn into a
 * DrawingVisual on the UI thread through the dispatcher and wrapped in a VisualBrush. Each clip
 * becomes one filled rectangle, coloured by its category.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Timeline.Private.Rendering
{
    /// <summary>
    /// Draws a camera's recording clips as bars across the timeline's width, one colour per recording category, into a
    /// brush the size of the timeline. The geometry is worked out on a worker thread; the drawing is made on the UI
    /// thread, which owns the brush.
    /// </summary>
    internal class TimelineRenderer : ITimelineRenderer
    {
        /// <summary>
        /// The drawing height goes both to the geometry calculator and to the brush's viewbox, so
        /// the bars fill the brush's height.
        /// </summary>
        private const double TimelineHeight = 16d;

        private readonly IGeometryCalculator geometryCalculator;
        private readonly IDispatcherService dispatcherService;

        public TimelineRenderer(IGeometryCalculator geometryCalculator, IDispatcherService dispatcherService)
        {
            this.geometryCalculator = geometryCalculator;
            this.dispatcherService = dispatcherService;
        }

        public async Task<Brush> RenderTimelineAsync(IList<RecordingClip> recordings, DateTimeInterval interval, int timelineWidth)
        {
            // ToList forces the calculation on the worker thread instead of leaving a lazy
            // sequence to be run during drawing on the UI thread.
            List<RecordingGeometryData> geometry = await Task.Run(
                () => geometryCalculator.CalculateGeometryData(recordings, interval, timelineWidth, TimelineHeight).ToList());

            // The visual and the brush are created on the UI thread because WPF objects belong to
            // the thread that makes them.
            return dispatcherService.DispatchOnUIThread(() => Draw(geometry, timelineWidth));
        }

        private static Brush Draw(IEnumerable<RecordingGeometryData> geometry, int timelineWidth)
        {
            var drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                foreach (RecordingGeometryData recording in geometry)
                {
                    drawingContext.DrawRectangle(
                        GetBrush(recording.RecordingCategory),
                        null,
                        new Rect(recording.X, 0d, recording.Width, recording.Height));
                }
            }

            var visualBrush = new VisualBrush(drawingVisual);
            visualBrush.Stretch = Stretch.None;
            // The absolute viewbox covers the whole timeline, 0 to the width by 0 to 16, so bars
            // keep their positions even when the drawn content doesn't reach the edges;
            // Stretch.None leaves them unscaled.
            visualBrush.Viewbox = new Rect(0d, 0d, timelineWidth, TimelineHeight);
            visualBrush.ViewboxUnits = BrushMappingMode.Absolute;
            return visualBrush;
        }

        private static Brush GetBrush(RecordingCategory recordingCategory)
        {
            switch (recordingCategory)
            {
                case RecordingCategory.Motion:
                    return Brushes.DarkOrange;
                case RecordingCategory.Continuous:
                    return Brushes.SteelBlue;
                // Any other category, including Low and Unknown, is drawn gray.
                default:
                    return Brushes.Gray;
            }
        }
    }
}
