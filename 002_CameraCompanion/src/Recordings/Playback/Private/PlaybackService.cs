/*
 * Holds the playback state of the recordings workspace: the selected camera, play/pause/stop
 * state, speed, and the clip currently shown as the main video. Moves through time are passed to
 * the schedule service and the shared clock. When the schedule service cannot start a recording at
 * a target time, the clock is moved there directly. Schedule triggers and search status from the
 * schedule service are re-raised as this service's own events. When a trigger is for the selected
 * camera, its clip is also kept, so the main video size can be read. Fields are read and written
 * under one lock, and events are raised after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Playback.Private
{
    /// <summary>
    /// The playback of the recordings workspace: the selected camera (the main video), play, pause and stop, the speed,
    /// next and previous recording and jumps, carried out on the playback clock through the recordings' schedules, whose
    /// triggers it hands on to the playback controls.
    /// </summary>
    [SingleInstance]
    internal class PlaybackService : IPlaybackService
    {
        private const double DefaultSpeedRatio = 1.0;

        private readonly IScheduleService scheduleService;
        private readonly IClockService clockService;
        private readonly IPlaybackJumpTimeSetting playbackJumpTimeSetting;
        /// <summary>
        /// Guards selectedCamera, currentState, speedRatio and mainRecordingClip. Event handlers
        /// run outside it, so they can read the properties back without deadlocking.
        /// </summary>
        private readonly object syncRoot = new object();

        private Camera selectedCamera;
        private PlaybackState currentState = PlaybackState.Stopped;
        private double speedRatio = DefaultSpeedRatio;
        private RecordingClip mainRecordingClip;

        public PlaybackService(Func<Func<Camera>, IScheduleService> scheduleServiceProvider, IClockService clockService, IPlaybackJumpTimeSetting playbackJumpTimeSetting)
        {
            Parameter.RequiresNotNull(scheduleServiceProvider, "scheduleServiceProvider");
            Parameter.RequiresNotNull(clockService, "clockService");
            Parameter.RequiresNotNull(playbackJumpTimeSetting, "playbackJumpTimeSetting");

            this.clockService = clockService;
            this.playbackJumpTimeSetting = playbackJumpTimeSetting;

            // The schedules play the recordings of the camera selected here.
            scheduleService = scheduleServiceProvider(() => SelectedCamera);
            // These handlers stay subscribed for as long as the service lives; it is registered as
            // a single instance.
            scheduleService.ScheduleTriggered += ScheduleServiceScheduleTriggered;
            scheduleService.SearchStatusUpdated += ScheduleServiceSearchStatusUpdated;
        }

        public event EventHandler<EventArgs> SelectedCameraChanged;

        public event EventHandler<EventArgs> CurrentStateChanged;

        public event EventHandler<EventArgs> SpeedRatioChanged;

        public event EventHandler<ScheduleTriggeredEventArgs> ScheduleTriggered;

        public event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        public Camera SelectedCamera
        {
            get
            {
                lock (syncRoot)
                {
                    return selectedCamera;
                }
            }
        }

        public PlaybackState CurrentState
        {
            get
            {
                lock (syncRoot)
                {
                    return currentState;
                }
            }
        }

        public double SpeedRatio
        {
            get
            {
                lock (syncRoot)
                {
                    return speedRatio;
                }
            }

            set
            {
                lock (syncRoot)
                {
                    // The comparison is an exact double comparison. Setting the same ratio again
                    // raises no SpeedRatioChanged.
                    if (speedRatio == value)
                    {
                        return;
                    }

                    speedRatio = value;
                }

                Log.Info("Playback speed ratio {0}", value);
                RaiseEvent(SpeedRatioChanged, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns 0 until the schedule has triggered a clip for the selected camera, and again
        /// after each camera change.
        /// </summary>
        public int GetMainVideoClipHeight()
        {
            var clip = MainRecordingClip;
            return clip != null ? clip.Recording.Height : 0;
        }

        public int GetMainVideoClipWidth()
        {
            var clip = MainRecordingClip;
            return clip != null ? clip.Recording.Width : 0;
        }

        /// <summary>
        /// The main clip is cleared, and SelectedCameraChanged is raised, even when the same camera
        /// is set again. A null camera stops here and leaves the clock where it is.
        /// </summary>
        public void SetSelectedCamera(Camera camera, DateTime? position = null)
        {
            lock (syncRoot)
            {
                selectedCamera = camera;
                mainRecordingClip = null;
            }

            Log.Info("Selected camera for playback: {0}", camera);
            RaiseEvent(SelectedCameraChanged, EventArgs.Empty);

            if (camera == null)
            {
                return;
            }

            if (position.HasValue)
            {
                // When no recording can be started at the requested time, the clock is still moved
                // there. MoveToPosition raises a Tick and makes the clock ignore main-video
                // positions until StartAcceptTickUpdates is called.
                if (!scheduleService.PlayRecording(position.Value))
                {
                    clockService.MoveToPosition(position.Value);
                }
            }
            else
            {
                // The new camera's recordings start where the clock is.
                clockService.MoveToPosition(clockService.Position);
            }
        }

        /// <summary>
        /// A camera with the same Id replaces the selected one silently, without raising
        /// SelectedCameraChanged and without touching the clock. If the selected camera has
        /// disappeared from the list, it is deselected as with SetSelectedCamera(null).
        /// </summary>
        public void UpdateCameras(IList<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras, "cameras");

            var selected = SelectedCamera;
            if (selected == null)
            {
                return;
            }

            var refreshed = cameras.FirstOrDefault(camera => camera.Id == selected.Id);
            if (refreshed == null)
            {
                SetSelectedCamera(null);
                return;
            }

            lock (syncRoot)
            {
                selectedCamera = refreshed;
            }
        }

        /// <summary>
        /// The state is set before starting, so handlers of CurrentStateChanged already see Playing
        /// when the schedule triggers.
        /// </summary>
        public void Play()
        {
            SetState(PlaybackState.Playing);
            scheduleService.PlayRecording();
        }

        /// <summary>
        /// Pause and Stop only change the state and raise the event; the schedule service is not
        /// called.
        /// </summary>
        public void Pause()
        {
            SetState(PlaybackState.Paused);
        }

        public void Stop()
        {
            SetState(PlaybackState.Stopped);
        }

        public void NextRecording()
        {
            scheduleService.PlayNextRecording();
        }

        public void PreviousRecording()
        {
            scheduleService.PlayPreviousRecording();
        }

        public void JumpForward()
        {
            // Example: the clock at 12:00:00 with a 30 s jump setting gives a target of 12:00:30.
            var target = clockService.Position + playbackJumpTimeSetting.TimeSpanValue;
            if (!scheduleService.PlayRecording(target))
            {
                clockService.MoveToPosition(target);
            }
        }

        public void JumpBackward()
        {
            var jumpTime = playbackJumpTimeSetting.TimeSpanValue;
            var target = clockService.Position - jumpTime;
            // The clock moves first. Example: from 12:01:00 with a 30 s jump, the clock goes to
            // 12:00:30, and only if nothing is recorded there does the schedule look further back.
            clockService.MoveToPosition(target);
            if (!scheduleService.HasRecording(target))
            {
                // From a gap back into the end of the recording before.
                scheduleService.MoveToPreviousRecordingEnd(jumpTime);
            }
        }

        /// <summary>
        /// Playback moves on to the next recording, so a finished clip does not leave the main
        /// video stopped.
        /// </summary>
        public void NotifyPlaybackEnded()
        {
            Log.Info("The main video reached the end of its recording.");
            scheduleService.PlayNextRecording();
        }

        private RecordingClip MainRecordingClip
        {
            get
            {
                lock (syncRoot)
                {
                    return mainRecordingClip;
                }
            }
        }

        private void SetState(PlaybackState state)
        {
            lock (syncRoot)
            {
                if (currentState == state)
                {
                    return;
                }

                currentState = state;
            }

            Log.Info("Playback state {0}", state);
            RaiseEvent(CurrentStateChanged, EventArgs.Empty);
        }

        private void ScheduleServiceScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
        {
            lock (syncRoot)
            {
                // Triggers for other cameras, and triggers without a clip (such as stop reasons),
                // leave the main clip as it was. They are still passed on below.
                if (selectedCamera != null && e.CameraId == selectedCamera.Id && e.RecordingClip != null)
                {
                    mainRecordingClip = e.RecordingClip;
                }
            }

            RaiseEvent(ScheduleTriggered, e);
        }

        private void ScheduleServiceSearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            RaiseEvent(SearchStatusUpdated, e);
        }

        /// <summary>
        /// The handler is passed in as a value, so the delegate is taken at call time. A handler
        /// removed after that point is still called once.
        /// </summary>
        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
