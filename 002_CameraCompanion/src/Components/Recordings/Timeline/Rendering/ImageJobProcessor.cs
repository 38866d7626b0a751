/*
 * Serializes timeline brush renders so only one runs at a time and at most one more waits. A
 * request that arrives mid-render replaces any waiting job and cancels that job's task. When a
 * render finishes, its result is set and the waiting job, if any, starts under the same lock;
 * otherwise the running flag clears. Example: if A, B and C are requested quickly, A renders and B
 * waits, then C cancels B and takes its place, so C renders after A.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using Telvonex.Core.Contracts;
using Services.Components.Playback.Scheduling;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings.Timeline.Rendering
{
    public class ImageJobProcessor : IImageJobProcessor
    {
        private readonly ITimelineRenderer timelineRenderer;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Both fields are read and written only inside syncRoot. isRunning stays true while a
        /// queued job is handed over, so a new request cannot start a second render in between.
        /// </summary>
        private bool isRunning;
        private TimelineBrushJob queuedJob;

        public ImageJobProcessor(ITimelineRenderer timelineRenderer)
        {
            this.timelineRenderer = timelineRenderer;
        }

        public Task<Brush> RenderBrushAsync(IList<RecordingClip> recordings, DateTimeInterval interval, int timelineWidth)
        {
            var tcs = new TaskCompletionSource<Brush>();

            lock (this.syncRoot)
            {
                if (this.isRunning)
                {
                    // there is already a job so we will dequeue the previous action.
                    if (this.queuedJob != null)
                    {
                        this.queuedJob.TaskCompletionSource.TrySetCanceled();
                    }

                    this.queuedJob = new TimelineBrushJob(
                        async () => await this.StartAsync(recordings, interval, timelineWidth, tcs), tcs);
                }
                else
                {
                    this.isRunning = true;
                    this.StartAsync(recordings, interval, timelineWidth, tcs)
                        .FailOnFaulted();
                }
            }

            return tcs.Task;
        }

        private async Task StartAsync(
            IList<RecordingClip> recordings,
            DateTimeInterval interval,
            int timelineWidth,
            TaskCompletionSource<Brush> tcs)
        {
            Brush timelineBrush = null;
            try
            {
                timelineBrush = await this.timelineRenderer.RenderTimelineAsync(recordings, interval, timelineWidth);
            }
            catch (Exception ex)
            {
                // After an exception the task is already faulted, so the TrySetResult with a null
                // brush that follows has no effect. The queued job still starts.
                tcs.TrySetException(ex);
            }

            this.SetResultAndStartQueuedJob(timelineBrush, tcs);
        }

        private void SetResultAndStartQueuedJob(Brush timelineBrush, TaskCompletionSource<Brush> tcs)
        {
            tcs.TrySetResult(timelineBrush);

            lock (this.syncRoot)
            {
                if (this.queuedJob != null)
                {
                    var action = this.queuedJob.Action;
                    this.queuedJob = null;
                    // The queued job is cleared before its action runs, so a request made during
                    // that render queues behind it rather than being lost.
                    action();
                }
                else
                {
                    this.isRunning = false;
                }
            }
        }

        private class TimelineBrushJob
        {
            public TimelineBrushJob(Action action, TaskCompletionSource<Brush> tcs)
            {
                this.Action = action;
                this.TaskCompletionSource = tcs;
            }

            public Action Action { get; private set; }

            public TaskCompletionSource<Brush> TaskCompletionSource { get; private set; }
        }
    }
}
