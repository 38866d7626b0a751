/*
 * Collects one recording search task per camera and turns each finished search into a stored
 * per-camera schedule, reporting progress through SearchStatusUpdated as Searching, Scheduling and
 * then Completed. AddSearchTasks clears the previous cameras and schedules under the lock, raises
 * Searching for each camera, and starts a handler for each task without awaiting it. Handlers can
 * finish in any order and on any thread. Each handler takes the lock only to store its schedule,
 * and all events are raised outside the lock. Readers get copies of the collections, so they can
 * enumerate while handlers keep writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    [SingleInstance]
    public class ScheduleAggregator : IScheduleAggregator
    {
        private readonly IRecordingScheduler recordingScheduler;
        /// <summary>
        /// Cameras of the latest search, in the key order of the task dictionary; a camera here may
        /// still have no entry in cameraSchedules.
        /// </summary>
        private readonly List<CameraId> cameraIds;
        /// <summary>
        /// Filled only for cameras whose search produced at least one clip, so a missing entry
        /// means no schedule yet or none at all.
        /// </summary>
        private readonly Dictionary<CameraId, ISchedule> cameraSchedules;
        /// <summary>
        /// Builds the schedule object from the trimmed clips of one camera.
        /// </summary>
        private readonly Func<ScheduledRecordingClips, ISchedule> scheduledRecordingsProvider;
        /// <summary>
        /// Guards both cameraIds and cameraSchedules.
        /// </summary>
        private readonly object syncRoot = new object();

        public ScheduleAggregator(IRecordingScheduler recordingScheduler, Func<ScheduledRecordingClips, ISchedule> scheduledRecordingsProvider)
        {
            this.recordingScheduler = recordingScheduler;
            this.scheduledRecordingsProvider = scheduledRecordingsProvider;
            cameraIds = new List<CameraId>();
            cameraSchedules = new Dictionary<CameraId, ISchedule>();
        }

        public event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        /// <summary>Gets a <see cref="IList{T}"/> containing all <see cref="CameraId"/> objects.</summary>
        public IList<CameraId> AllCameraIds
        {
            get
            {
                lock (syncRoot)
                {
                    // A copy is returned so callers can iterate while AddSearchTasks clears and
                    // refills the list.
                    return cameraIds.ToList();
                }
            }
        }

        /// <summary>Gets a <see cref="IList{ISchedule}"/> containing all available schedule.</summary>
        public IList<ISchedule> AvailableSchedules
        {
            // Copy of the stored schedules with null values skipped; cameras without clips
            // contribute nothing.
            get { lock (syncRoot) return cameraSchedules.Values.Where(schedule => schedule != null).ToList(); }
        }

        public void AddSearchTasks(IDictionary<CameraId, Task<RecordingSearchResult>> searchTasks, DateTimeInterval searchInterval)
        {
            lock (syncRoot)
            {
                Log.Debug("Clear schedules");
                // Clearing before any handler starts means TryGetSchedule returns null for every
                // camera until its new schedule is stored.
                cameraSchedules.Clear();
                cameraIds.Clear();
                Log.Debug("Add search tasks to schedule");
                cameraIds.AddRange(searchTasks.Keys);
            }

            Log.Info("Recording search tasks added for scheduling.");
            
            // Events are raised and handlers started outside the lock; the method returns once
            // every handler has started, not when the searches end.
            foreach (var task in searchTasks)
            {
                OnSearchStatusUpdated(new SearchStatusEventArgs(task.Key, SearchStatus.Searching, searchInterval, SchedulerResult.None));
                // Handlers are not awaited, so the order of the Completed events follows the order
                // in which the searches finish.
                HandleSearchResultAsync(task.Value).FailOnFaulted();
            }
        }

        public ISchedule TryGetSchedule(CameraId cameraId)
        {
            lock (syncRoot)
            {
                ISchedule schedule;
                // Null for a camera that is unknown or has no schedule yet.
                return cameraSchedules.TryGetValue(cameraId, out schedule) && schedule != null ? schedule : null;
            }
        }

        protected virtual void OnSearchStatusUpdated(SearchStatusEventArgs e)
        {
            Log.Info("Search status updated - SearchStatus: {0}, SearchResultType: {1}", e.SearchStatus, e.SchedulerResult);
            this.RaiseEvent(SearchStatusUpdated, e);
        }

        private async Task HandleSearchResultAsync(Task<RecordingSearchResult> searchResult)
        {
            // If the search task faults, the await rethrows and no Completed status is raised for
            // that camera.
            var result = await searchResult;

            var schedulerResult = SchedulerResultConverter.ToSchedulerResult(result.ResultType, result.FoundRecordings.Any());
            
            if (schedulerResult == SchedulerResult.RecordingsFound)
            {
                var untrimmedRecordingClips = ScheduleRecordings(result);

                // The scheduler can return no clips even when recordings were found; the result is
                // then downgraded and reported like an empty search.
                if (untrimmedRecordingClips.RecordingClips.Any())
                {
                    var trimmedClips = RecordingSplitter.TrimRecordingClips(untrimmedRecordingClips);
                    var schedule = scheduledRecordingsProvider(trimmedClips);
                    UpdateSchedule(schedule, schedulerResult);
                    return;
                }
                
                // Recordings were found, but no clips were left to schedule.
                schedulerResult = SchedulerResult.NoRecordingsFound;
            }

            // Reached for every outcome other than a stored schedule; Completed is reported
            // without storing anything.
            Log.Debug("No recordings scheduled for camera: {0}", result.CameraId);
            OnSearchStatusUpdated(new SearchStatusEventArgs(result.CameraId, SearchStatus.Completed, result.SearchInterval, schedulerResult));
        }

        private ScheduledRecordingClips ScheduleRecordings(RecordingSearchResult result)
        {
            Log.Debug("Start scheduling for camera: {0}", result.CameraId);
            // Scheduling is announced before the scheduler runs synchronously on this handler's
            // thread.
            OnSearchStatusUpdated(new SearchStatusEventArgs(result.CameraId, SearchStatus.Scheduling, result.SearchInterval, SchedulerResult.None));
            return recordingScheduler.ScheduleRecordings(result.CameraId, result.FoundRecordings, result.SearchInterval);
        }

        private void UpdateSchedule(ISchedule schedule, SchedulerResult schedulerResult)
        {
            Log.Debug("Scheduling complete for camera: {0}", schedule.CameraId);
            
            lock (syncRoot)
            {
                // The indexer replaces any schedule already stored for the camera.
                cameraSchedules[schedule.CameraId] = schedule;
            }

            // Completed is raised only after the store, so listeners that call TryGetSchedule in
            // their handler find the new schedule.
            OnSearchStatusUpdated(new SearchStatusEventArgs(schedule.CameraId, SearchStatus.Completed, schedule.SearchInterval, schedulerResult));
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
