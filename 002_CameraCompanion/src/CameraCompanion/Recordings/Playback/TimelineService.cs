/*
 * Keeps the playback position shown on a timeline and republishes clock ticks as its own Tick
 * event. Outside preview, the clock drives the position: setting Position asks the clock to move,
 * and the field changes only when the clock raises Tick. During preview, Position changes locally
 * and raises Tick at once, while clock ticks are ignored. Leaving preview moves the clock to the
 * last previewed position. It also stores the recording clip from schedule triggers that match the
 * selected camera.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Playback
{

    [SingleInstance]
    public class TimelineService : ITimelineService
    {
        private readonly IClockService clockService;
        private readonly IPlaybackService playbackService;

        private DateTime position;
        private bool isPreviewing;

        public TimelineService(IClockService clockService, IPlaybackService playbackService)
        {
            Parameter.RequiresNotNull(clockService);
            Parameter.RequiresNotNull(playbackService);
            this.clockService = clockService;
            this.playbackService = playbackService;
            clockService.Tick += ClockServiceTick;
            playbackService.ScheduleTriggered += ScheduleTriggered;
        }

        public event EventHandler<TickEventArgs> Tick;

        public DateTime Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    if (IsPreviewing)
                    {
                        position = value;
                        OnTick(new TickEventArgs(value));
                    }
                    else
                    {
                        // Outside preview the field is left unchanged, so the getter returns the
                        // old value until the clock's Tick handler sets it.
                        clockService.MoveToPosition(value);
                    }
                }
            }
        }

        public bool IsPreviewing
        {
            get { return isPreviewing; }
            set
            {
                if (isPreviewing != value)
                {
                    isPreviewing = value;
                    if (!value)
                    {
                        Log.Info("Move position to {0:yyyy-MM-dd HH:mm:ss.fffffff}", position);
                        clockService.MoveToPosition(position);
                    }
                }
            }
        }
        
        public RecordingClip RecordingClip { get; private set; }

        protected virtual void OnTick(TickEventArgs e)
        {
            RaiseEvent(Tick, e);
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
            // While previewing, clock ticks are dropped so they cannot overwrite the previewed
            // position.
            if (!isPreviewing)
            {
                position = e.Position;
                OnTick(e);
            }
        }

        private void ScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
        {
            var cameraForRecording = playbackService.SelectedCamera;

            // Clips for other cameras are ignored, and so is any clip while no camera is selected.
            if (cameraForRecording != null && e.CameraId == cameraForRecording.Id)
            {
                RecordingClip = e.RecordingClip;
            }
        }
    }
}
