/*
 * Keeps one scheduled timeline per camera for the latest recording search, renders it to a brush
 * and raises CameraTimelineChanged with each image. When a search starts, it clears the timelines
 * held and awaits each camera's search task. A successful result is scheduled and stored only if
 * its interval is still the current one. A change of width renders every timeline held again. A
 * lock guards the width, the interval and both dictionaries. Rendering goes through a job
 * processor that is created for each camera on first use and then kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline.Private.Rendering;

namespace CameraCompanion.Recordings.Timeline.Private
{
    /// <summary>
    /// Makes each camera's timeline image: when a search of the recordings starts it waits for each camera's result,
    /// schedules the recordings found into the clips the timeline shows and renders them at the timeline's width;
    /// when the width changes it renders the clips it holds again. Each camera has its own job processor, so a newer
    /// image replaces one still waiting.
    /// </summary>
    [SingleInstance]
    internal class TimelineImageService : ITimelineImageService
    {
        private readonly IRecordingScheduler recordingScheduler;
        private readonly Func<IImageJobProcessor> imageJobProcessorProvider;
        private readonly object syncRoot = new object();
        private readonly Dictionary<CameraId, IImageJobProcessor> jobProcessors = new Dictionary<CameraId, IImageJobProcessor>();
        /// <summary>
        /// Holds only results of the current search. Because it is cleared at each new search, a
        /// change of width renders only the cameras whose current results have arrived.
        /// </summary>
        private readonly Dictionary<CameraId, ScheduledRecordingClips> timelines = new Dictionary<CameraId, ScheduledRecordingClips>();
        private DateTimeInterval searchInterval;
        private int timelineWidth;

        public TimelineImageService(IRecordingService recordingService, IRecordingScheduler recordingScheduler, Func<IImageJobProcessor> imageJobProcessorProvider)
        {
            this.recordingScheduler = recordingScheduler;
            this.imageJobProcessorProvider = imageJobProcessorProvider;

            // The subscription lasts as long as the service, which is a single instance.
            recordingService.SearchStarted += SearchStarted;
        }

        public event EventHandler<CameraTimelineChangedEventArgs> CameraTimelineChanged;

        public void ReportNewTimelineWidth(double timelineWidth)
        {
            List<ScheduledRecordingClips> toRender;
            lock (syncRoot)
            {
                // The width is rounded to whole pixels: 799.6 gives 800.
                this.timelineWidth = (int)Math.Round(timelineWidth);
                // The timelines are copied under the lock so that rendering runs outside it.
                toRender = timelines.Values.ToList();
            }

            foreach (ScheduledRecordingClips timeline in toRender)
            {
                RenderAsync(timeline).FailOnFaulted();
            }
        }

        private void SearchStarted(object sender, SearchStartedEventArgs e)
        {
            lock (syncRoot)
            {
                searchInterval = e.SearchInterval;
                // Clearing here keeps timelines of the previous search from being rendered again
                // at a new width.
                timelines.Clear();
            }

            foreach (KeyValuePair<CameraId, Task<RecordingSearchResult>> search in e.SearchResultTasks)
            {
                // Each camera's result is handled as its own task as soon as it arrives, without
                // waiting for the others.
                AddSearchResultAsync(search.Key, e.SearchInterval, search.Value).FailOnFaulted();
            }
        }

        private async Task AddSearchResultAsync(CameraId cameraId, DateTimeInterval interval, Task<RecordingSearchResult> searchTask)
        {
            RecordingSearchResult result;
            try
            {
                result = await searchTask;
            }
            catch (OperationCanceledException)
            {
                // A task that is itself canceled is dropped without a log; searches canceled in
                // the recording service come back as a Canceled result and are logged below.
                return;
            }

            if (result.ResultType != SearchResultType.Ok)
            {
                Log.Info("No timeline for camera {0}: {1}", cameraId, result.ResultType);
                return;
            }

            ScheduledRecordingClips timeline = recordingScheduler.ScheduleRecordings(cameraId, result.FoundRecordings, interval);
            lock (syncRoot)
            {
                // A result of an older search that arrives after a new search has started doesn't
                // match the current interval, so it can't overwrite the new camera's timeline.
                if (interval != searchInterval)
                {
                    return;
                }

                timelines[cameraId] = timeline;
            }

            await RenderAsync(timeline);
        }

        private async Task RenderAsync(ScheduledRecordingClips timeline)
        {
            int width;
            IImageJobProcessor jobProcessor;
            lock (syncRoot)
            {
                width = timelineWidth;
                if (!jobProcessors.TryGetValue(timeline.CameraId, out jobProcessor))
                {
                    jobProcessor = imageJobProcessorProvider();
                    jobProcessors.Add(timeline.CameraId, jobProcessor);
                }
            }

            // Until a width has been reported it is zero, so nothing is drawn; the timeline stays
            // stored and is drawn on the next width report.
            if (width <= 0)
            {
                return;
            }

            Brush timelineBrush;
            try
            {
                timelineBrush = await jobProcessor.RenderBrushAsync(timeline.TimelineClips, timeline.SearchInterval, width);
            }
            catch (OperationCanceledException)
            {
                // A newer image of this camera's timeline took the job's place.
                return;
            }

            // Listeners receive the brush together with the camera and interval it was made for.
            CameraTimelineChanged?.Invoke(this, new CameraTimelineChangedEventArgs(timeline.CameraId, timeline.SearchInterval, timelineBrush));
        }
    }
}
