/*
 * Moves the shared playback clock and each camera's schedule cursor, and turns clock ticks and
 * search completions into ScheduleTriggered events that start or stop clip playback. When a new
 * search starts, it announces that no recordings are available for the cameras of the previous
 * search, may move the clock into the new interval, and then passes the search tasks to the
 * aggregator on a thread-pool thread. Status updates from the aggregator are forwarded, and on
 * Completed the clock is repositioned or playback is started for that camera. Continuation ticks
 * advance schedules past finished clips, while any other tick repositions every schedule. Schedule
 * work runs under syncSchedules; triggers are collected and raised after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    [SingleInstance]
    public class ScheduleService : IScheduleService
    {
        /// <summary>
        /// Seven fractional digits give tick resolution in log output; the format is always used
        /// with the invariant culture.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        private readonly IScheduleAggregator scheduleAggregator;
        private readonly IClockService clockService;
        /// <summary>
        /// Called again on every use; it may return null when no camera is selected.
        /// </summary>
        private readonly Func<Camera> selectedCamera;
        /// <summary>
        /// Set at each search start when the clock lies outside the new interval, and read when
        /// that search's schedules complete.
        /// </summary>
        private bool isSearchIntervalChanged;
        /// <summary>
        /// Serialises every handler that moves schedule cursors or sets IsPlayingCurrentRecording.
        /// </summary>
        private readonly object syncSchedules = new object(); 
        /// <summary>
        /// Window after a clip's start in which going back selects the previous clip instead of
        /// restarting the current one.
        /// </summary>
        private static readonly TimeSpan SkipPreviousThreshold = TimeSpan.FromSeconds(1);

        /// <summary>Initializes a new instance of the <see cref="ScheduleService"/> class.</summary>
        public ScheduleService(IScheduleAggregator scheduleAggregator, IRecordingService recordingService, IClockService clockService, Func<Camera> selectedCamera)
        {
            Parameter.RequiresNotNull(scheduleAggregator, "scheduleAggregator");
            Parameter.RequiresNotNull(clockService, "clockService");
            Parameter.RequiresNotNull(selectedCamera, "selectedCamera");

            this.scheduleAggregator = scheduleAggregator;
            this.clockService = clockService;
            this.selectedCamera = selectedCamera;

            recordingService.SearchStarted += RecordingSearchStarted;
            clockService.Tick += ClockServiceTick;
            scheduleAggregator.SearchStatusUpdated += ScheduleSearchStatusUpdated;
        }

        public event EventHandler<ScheduleTriggeredEventArgs> ScheduleTriggered;
        public event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        /// <summary>
        /// Returns false only when the selected camera has no schedule. Example with one clip
        /// 10:00–10:05: position 10:02 plays from 10:02; for a position before the current clip's
        /// start, the clock jumps to that start; for a position after the current clip, the
        /// schedule is reset and play starts at its current clip's start.
        /// </summary>
        public bool PlayRecording(DateTime? position = null)
        {
            var positionToPlay = position ?? clockService.Position;
            var schedule = TryGetSchedule(selectedCamera());
            if (schedule == null)
            {
                Log.Info("There are no recordings for the selected camera.");
                return false;
            }

            // The cursor is moved first so the checks below refer to the clip chosen for this
            // position.
            schedule.MoveToPosition(positionToPlay);

            if (schedule.IsPositionWithinCurrentRecording(positionToPlay))
            {
                Log.Debug("Setting clock to start at requested position.");
                clockService.MoveToPosition(positionToPlay);
            }
            else if (positionToPlay < schedule.CurrentScheduledStartTime)
            {
                Log.Debug("Setting clock to start at next available recording.");
                clockService.MoveToPosition(schedule.CurrentScheduledStartTime);
            }
            else
            {
                Log.Debug("No recording found to play. Restarting from first recording.");
                schedule.Reset();
                clockService.MoveToPosition(schedule.CurrentScheduledStartTime);
            }

            return true;
        }

        /// <summary>
        /// If the clock is still before the current clip, it jumps to that clip's start instead of
        /// skipping it. At the end of the schedule the clock goes to the current clip's stop time;
        /// otherwise the cursor advances one clip.
        /// </summary>
        public void PlayNextRecording()
        {
            var schedule = TryGetSchedule(selectedCamera());
            if (schedule == null)
            {
                Log.Info("There are no recordings for the selected camera.");
                return;
            }

            schedule.MoveToPosition(clockService.Position);
            
            if (clockService.Position < schedule.CurrentScheduledStartTime)
            {
                Log.Debug("Moving to recording that hasn't started");
                clockService.MoveToPosition(schedule.CurrentScheduledStartTime);
                return;
            }

            if (schedule.IsAtEnd)
            {
                Log.Debug("There is no next recording to play.");
                clockService.MoveToPosition(schedule.CurrentScheduledStopTime);
                return;
            }

            Log.Debug("Moving to next recording.");
            schedule.MoveNext();
            clockService.MoveToPosition(schedule.CurrentScheduledStartTime);
        }

        /// <summary>
        /// Within one second of a clip's start this goes back one clip; later in the clip it
        /// restarts the current clip.
        /// </summary>
        public void PlayPreviousRecording()
        {
            var schedule = TryGetSchedule(selectedCamera());
            if (schedule == null)
            {
                Log.Info("There are no recordings for the selected camera.");
                return;
            }

            MoveToPreviousRecording(schedule);
            
            clockService.MoveToPosition(schedule.CurrentScheduledStartTime);
        }

        /// <summary>
        /// Subtracting endOffset places the clip's last frame at the clock position. Example with a
        /// first clip 10:00–10:05, clock at 10:03 and offset 1 s: 10:00 &lt; 10:02, so the clock
        /// moves to 10:04:59.
        /// </summary>
        public void MoveToPreviousRecordingEnd(TimeSpan endOffset)
        {
            var schedule = TryGetSchedule(selectedCamera());
            if (schedule == null)
            {
                Log.Info("There are no recordings for the selected camera.");
                return;
            }

            // Checks the cursor as earlier calls left it; it is not first moved to the clock
            // position here.
            if (schedule.IsAtBeginning)
            {
                if (schedule.CurrentScheduledStartTime < clockService.Position - endOffset)
                {
                    Log.Info("Move to the end of the first clip");
                    clockService.MoveToPosition(schedule.CurrentScheduledStopTime - endOffset);
                    return;
                }

                Log.Info("Move to the beginning of the first clip");
                // If the clock is within endOffset of the first clip's start, the first clip is
                // restarted instead.
                PlayPreviousRecording();
                return;
            }

            Log.Info("Move to the end of the previous clip");
            MoveToPreviousRecording(schedule);

            // Position last frame of video at the clock position
            clockService.MoveToPosition(schedule.CurrentScheduledStopTime - endOffset);
        }

        /// <summary>
        /// Checks every clip of the schedule without moving its cursor.
        /// </summary>
        public bool HasRecording(DateTime position)
        {
            var schedule = TryGetSchedule(selectedCamera());
            if (schedule == null)
            {
                Log.Info("There are no recordings for the selected camera.");
                return false;
            }

            if (!schedule.IsPositionWithinAnyRecording(position))
            {
                Log.Info("There is no recording for the selected camera at the current position.");
                return false;
            }

            return true;
        }

        protected virtual void OnScheduleTriggered(ScheduleTriggeredEventArgs e)
        {
            // Only StartPlayback triggers carry a meaningful PlaybackStart, so only they log it.
            if (e.Trigger == ScheduleTrigger.StartPlayback)
            {
                Log.Debug("ScheduleTriggered - Camera: {0}, Trigger: {1}, PlaybackStart: {2}, IsContinuation: {3}", e.CameraId, e.Trigger, e.PlaybackStart.ToString(DateTimeFormat, CultureInfo.InvariantCulture), e.IsContinuation);
            }
            else
            {
                Log.Debug("ScheduleTriggered - Camera: {0}, Trigger: {1}", e.CameraId, e.Trigger);
            }
            // Raised on the caller's thread; every caller in this class calls it outside
            // syncSchedules.
            this.RaiseEvent(ScheduleTriggered, e);
        }

        protected virtual void OnSearchStatusUpdated(SearchStatusEventArgs e)
        {
            this.RaiseEvent(SearchStatusUpdated, e);
        }

        /// <summary>
        /// False once the clock has passed the current clip's stop time. Example: start 10:00:00
        /// with the clock at 10:00:00.8 gives 0.8 s, which is within the threshold; at 10:00:02 it
        /// is not. A clock before the start gives a negative difference, which counts as within.
        /// </summary>
        private bool IsWithinThreshold(ISchedule schedule)
        {
            if (schedule.CurrentScheduledStopTime < clockService.Position)
            {
                return false;
            }

            var scheduleStart = schedule.CurrentScheduledStartTime;
            return clockService.Position - scheduleStart <= SkipPreviousThreshold;
        }

        private void MoveToPreviousRecording(ISchedule schedule)
        {
            // Aligns the cursor with the clock so "previous" is relative to the clip being played.
            schedule.MoveToPosition(clockService.Position);

            if (!schedule.IsAtBeginning && IsWithinThreshold(schedule))
            {
                Log.Debug("Moving to previous recording.");
                schedule.MovePrevious();
            }
            else
            {
                Log.Debug("Moving to start of current recording.");
            }
        }

        private ISchedule TryGetSchedule(Camera camera)
        {
            // A null camera yields null, as does a camera without a schedule.
            return camera != null ? scheduleAggregator.TryGetSchedule(camera.Id) : null;
        }

        private void RecordingSearchStarted(object sender, SearchStartedEventArgs e)
        {
            Log.Info("Clearing schedules for new recording search.");
            // The aggregator has not been cleared yet, so this covers the cameras of the previous
            // search.
            NotifyNoRecordingsAvailable();
            // Example: for a new day's interval that does not contain the clock, the flag is true
            // and the clock jumps to the interval's start.
            isSearchIntervalChanged = !e.SearchInterval.Contains(clockService.Position);
            if (isSearchIntervalChanged)
            {
                clockService.MoveToPosition(e.SearchInterval.Start);
            }
            // The call is not awaited, so the aggregator's Searching events arrive on a
            // thread-pool thread after this handler returns.
            Task.Run(() =>
            {
                scheduleAggregator.AddSearchTasks(e.SearchResultTasks, e.SearchInterval);
            });
        }

        private void ScheduleSearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            // Every status is forwarded; only Completed goes on to affect playback.
            OnSearchStatusUpdated(e);
            if (e.SearchStatus != SearchStatus.Completed)
            {
                return;
            }

            Log.Info("Handling timeline playback position after recording search for camera {0}", e.CameraId);

            ScheduleTriggeredEventArgs eventArgs = null;
            DateTime? newPosition = null;
            lock (syncSchedules)
            {
                var schedule = scheduleAggregator.TryGetSchedule(e.CameraId);
                // A null schedule means the search left nothing to play, and no trigger is raised.
                if (schedule != null)
                {
                    var camera = selectedCamera();
                    // After a change of interval, only the selected camera is positioned at its
                    // schedule start. Other cameras, or an unchanged interval, align with the
                    // current clock instead.
                    if (isSearchIntervalChanged && camera != null && camera.Id == e.CameraId)
                    {
                        // Only set position to beginning of schedule if user changed interval by selecting a new day
                        if (clockService.Position != schedule.CurrentScheduledStartTime)
                        {
                            newPosition = schedule.CurrentScheduledStartTime;
                        }
                        else
                        {
                            schedule.IsPlayingCurrentRecording = true;
                            eventArgs = new ScheduleTriggeredEventArgs(schedule.CameraId, false, schedule.CurrentRecordingClip,
                                                                       schedule.CurrentLowQualityClip,
                                                                       clockService.Position);
                        }
                    }
                    else
                    {
                        schedule.MoveToPosition(clockService.Position);
                        if (schedule.IsPositionWithinCurrentRecording(clockService.Position))
                        {
                            schedule.IsPlayingCurrentRecording = true;
                            eventArgs = new ScheduleTriggeredEventArgs(schedule.CameraId, false, schedule.CurrentRecordingClip,
                                                                       schedule.CurrentLowQualityClip,
                                                                       clockService.Position);
                        }
                        else
                        {
                            // The clock is outside the clip the cursor landed on, so this camera
                            // shows that no recording is available.
                            eventArgs = new ScheduleTriggeredEventArgs(e.CameraId, false, ScheduleTrigger.NoRecordingAvailable);
                        }
                    }
                }
            }

            // The clock is moved or the trigger raised only after the lock is released, and at
            // most one of the two happens.
            if (newPosition != null)
            {
                clockService.MoveToPosition(newPosition.Value);
            }
            else if (eventArgs != null)
            {
                OnScheduleTriggered(eventArgs);
            }
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void ClockServiceTick(object sender, TickEventArgs e)
        {
            // Continuation ticks only start or stop clips as playback crosses their boundaries;
            // any other tick repositions every schedule.
            if (e.IsContinuation)
            {
                StartPendingRecordings(e.Position);
                return;
            }

            UpdateRecordings(e.Position);
        }

        /// <summary>
        /// Example with clips A 10:00–10:05 and B 10:10–10:15 while A is playing: a tick at 10:05
        /// stops A, moves the cursor to B, and raises BeforePlayback; once a tick falls within B, a
        /// start trigger for B is raised with IsContinuation true.
        /// </summary>
        private void StartPendingRecordings(DateTime position)
        {
            List<ScheduleTriggeredEventArgs> triggers = new List<ScheduleTriggeredEventArgs>();
            lock (syncSchedules)
            {
                foreach (var schedule in scheduleAggregator.AvailableSchedules)
                {
                    bool hasStopped = false;

                    var stopTime = schedule.CurrentScheduledStopTime;
                    if (stopTime <= position && schedule.IsPlayingCurrentRecording)
                    {
                        Log.Debug("Playback reached stop time. Position: {0}, Stop time: {1}", position.ToString(DateTimeFormat, CultureInfo.InvariantCulture), stopTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
                        schedule.IsPlayingCurrentRecording = false;
                        hasStopped = true;
                    }

                    // Move to the next recording while the current recording stops no later than the playback position
                    while (schedule.CurrentScheduledStopTime <= position && !schedule.IsAtEnd)
                    {
                        schedule.MoveNext();
                    }
                    
                    // The playing flag keeps repeated ticks inside one clip from raising a start
                    // trigger more than once.
                    if (schedule.IsPositionWithinCurrentRecording(position) && !schedule.IsPlayingCurrentRecording)
                    {
                        schedule.IsPlayingCurrentRecording = true;
                        triggers.Add(new ScheduleTriggeredEventArgs(schedule.CameraId, true, schedule.CurrentRecordingClip, schedule.CurrentLowQualityClip, position));
                    }
                    else if(hasStopped)
                    {
                        // BeforePlayback while a later clip is still pending; NoRecordingAvailable
                        // once the clips are used up.
                        ScheduleTrigger trigger = position < schedule.CurrentScheduledStartTime ? ScheduleTrigger.BeforePlayback : ScheduleTrigger.NoRecordingAvailable;
                        triggers.Add(new ScheduleTriggeredEventArgs(schedule.CameraId, true, trigger));
                    }
                }
            }
            foreach (ScheduleTriggeredEventArgs trigger in triggers)
            {
                OnScheduleTriggered(trigger);
            }
        }

        /// <summary>
        /// A selected camera with no schedule is absent from AvailableSchedules, so it is told
        /// separately that no recording is available.
        /// </summary>
        private void UpdateRecordings(DateTime position)
        {
            var camera = selectedCamera();
            if (camera != null)
            {
                // Selected camera may not have recordings at the new clock/playback position.
                var schedule = TryGetSchedule(camera);
                if (schedule == null)
                {
                    Log.Info("There are no recordings for the selected camera at the new position.");
                    OnScheduleTriggered(new ScheduleTriggeredEventArgs(camera.Id, false, ScheduleTrigger.NoRecordingAvailable));
                }
            }

            StartAllRecordings(position);
        }

        /// <summary>
        /// Every available schedule gets a trigger on each non-continuation tick, even one already
        /// playing, with IsContinuation false.
        /// </summary>
        private void StartAllRecordings(DateTime position)
        {
            // Triggers are raised outside the lock since stopping and starting playback is blocking
            var triggers = new List<ScheduleTriggeredEventArgs>();
            lock (syncSchedules)
            {
                foreach (var schedule in scheduleAggregator.AvailableSchedules)
                {
                    schedule.MoveToPosition(position);

                    if (schedule.IsPositionWithinCurrentRecording(position))
                    {
                        schedule.IsPlayingCurrentRecording = true;
                        triggers.Add(new ScheduleTriggeredEventArgs(schedule.CameraId, false, schedule.CurrentRecordingClip, schedule.CurrentLowQualityClip, position));
                    }
                    else
                    {
                        ScheduleTrigger trigger = position < schedule.CurrentScheduledStartTime ? ScheduleTrigger.BeforePlayback : ScheduleTrigger.NoRecordingAvailable;
                        triggers.Add(new ScheduleTriggeredEventArgs(schedule.CameraId, false, trigger));
                    }
                }
            }
            foreach (ScheduleTriggeredEventArgs trigger in triggers)
            {
                OnScheduleTriggered(trigger);
            }
        }

        private void NotifyNoRecordingsAvailable()
        {
            Log.Debug("No recording available for any camera.");
            // Uses the camera list held by the aggregator, which is the previous search's list
            // when called from a search start.
            foreach (var cameraId in scheduleAggregator.AllCameraIds)
            {
                OnScheduleTriggered(new ScheduleTriggeredEventArgs(cameraId, false, ScheduleTrigger.NoRecordingAvailable));
            }
        }
    }
}
