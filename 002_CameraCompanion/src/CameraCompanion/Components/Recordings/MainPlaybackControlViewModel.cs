/*
 * Drives the main playback view for whichever camera the playback service has selected, choosing
 * between a full and a low-quality clip and feeding the shared clock. Schedule triggers for the
 * selected camera store both clips and start the chosen one. Toggling IsHighQualitySelected
 * persists the choice and switches clips at the current absolute position. While the video plays,
 * position updates are pushed into the clock service as ticks, and the end of playback is reported
 * back to the playback service. OnLoaded and OnUnloaded attach and detach the schedule and
 * camera-change handlers as a pair.
 */
using System.Windows;
using Services.Components.Cameras;
using Services.Components.Playback;
using Services.Components.Playback.Scheduling;
using Services.Components.Recordings;
using Telvonex.Core.Contracts;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Components.Media;
using System;
using LantaRia;
using Core.Components.Settings;
using Telvonex.Core.Logging;
using Telvonex.Dewarp;

namespace CameraCompanion.Components.Recordings
{
    public class MainPlaybackControlViewModel : PlaybackControlViewModel, IMainPlaybackControlViewModel
    {
        private readonly IClockService clockService;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;

        private RecordingClip recordingClip;
        private RecordingClip lowQualityClip;

        public MainPlaybackControlViewModel(IPlaybackService playbackService,
                                            IDispatcherService dispatcherService,
                                            Func<bool, IPlaybackStatusControlViewModel> statusControlViewModelProvider,
                                            Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider,
                                            IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting,
                                            IThumbnailDisplayService thumbnailDisplayService,
                                            IClockService clockService) 
            : base(playbackService, dispatcherService, statusControlViewModelProvider.Invoke(false), playbackVideoViewModelProvider, 
                thumbnailDisplayService, false)
        {
            Parameter.RequiresNotNull(clockService, "clockService");
            this.clockService = clockService;

            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            LogInstance.Info("");

            QualityMode = H264QualityMode.QualityDependent;
        }

        public override Camera Camera
        {
            // Camera always reflects the service's current selection, so it is null whenever
            // nothing is selected.
            get { return PlaybackService.SelectedCamera; }
        }

        public override bool NewStreamAllowed
        {
            get { return true;  }
        }

        public DewarpData DewarpData
        {
            // Null until a video view model exists.
            get { return PlaybackVideoControlViewModel != null ? PlaybackVideoControlViewModel.DewarpData : null; }
        }

        public bool IsHighQualitySelected
        {
            get { return Get<bool>(); }
            set
            {
                // Equal values return early, so the setting is not rewritten and the clip is not
                // reloaded.
                if (IsHighQualitySelected == value)
                {
                    return;
                }

                // The value is stored before ChangeRecordingQuality runs, because
                // GetRecordingClipToUse reads it to pick the clip.
                Set(value);
                preferHigherQualityVideoSetting.Value = value;
                ChangeRecordingQuality();
            }
        }

        public string QualityToggleText
        {
            get { return Properties.Resources.ContextMenu_QualityToggle; }
        }

        public bool CanTakeSnapshot()
        {
            return PlaybackVideoControlViewModel != null;
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Restores the persisted quality choice; through the setter this also tries to switch
            // clips, which does nothing until a schedule trigger has stored a clip.
            IsHighQualitySelected = preferHigherQualityVideoSetting.Value;
            PlaybackService.ScheduleTriggered += OnScheduleTriggered;
            PlaybackService.SelectedCameraChanged += HandleSelectedCameraChanged;
            // With no camera selected, the view starts with a cleared status, in state None, and
            // stopped.
            if (PlaybackService.SelectedCamera == null)
            {
                StatusControlViewModel.ClearStatus();
                StatusControlViewModel.ReportVideoControlStatus(ActualState.None);
                StopPlayback();
            }

            // Re-applies the clock's current position once the handlers above are attached.
            clockService.MoveToPosition(clockService.Position);
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            PlaybackService.ScheduleTriggered -= OnScheduleTriggered;
            PlaybackService.SelectedCameraChanged -= HandleSelectedCameraChanged;
        }

        protected override void PositionUpdated()
        {
            if (PlaybackVideoControlViewModel != null)
            {
                // Each position update becomes a clock tick at the video's absolute position, so
                // the clock follows the main player.
                clockService.UpdateTick(PlaybackVideoControlViewModel.AbsolutePosition);
            }
        }

        protected override void PlaybackStarted()
        {
            // Lets the clock start accepting tick updates, which PositionUpdated then supplies.
            clockService.StartAcceptTickUpdates();
        }

        protected override void PlaybackEnded()
        {
            PlaybackService.NotifyPlaybackEnded();
        }

        private void ChangeRecordingQuality()
        {
            // Switches only when a position is known, a trigger has stored a clip, and the two
            // clips have different recording ids; with the same id there is nothing to switch to.
            if (AbsolutePosition != null && recordingClip != null && recordingClip.RecordingId != lowQualityClip.RecordingId)
            {
                var clipToUse = GetRecordingClipToUse();
                // Offset into the chosen recording: absolute 10:05:00 with the recording starting
                // at 10:00:00 gives 5 minutes.
                var positionInRecording = AbsolutePosition.Value - clipToUse.RecordingStartTime;
                ChangeRecording(clipToUse, positionInRecording);
            }
        }

        private void HandleSelectedCameraChanged(object sender, EventArgs e)
        {
            // Only a cleared selection is handled here; a change to another camera does nothing in
            // this handler.
            if (PlaybackService.SelectedCamera == null)
            {
                StopPlayback();
                StatusControlViewModel.ClearStatus();
            }
        }

        private void OnScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
		{
		    if (Camera == null || e.CameraId != Camera.Id)
		    {
		        return;
		    }
		    
            // Both clips are kept, so a later quality toggle can switch without a new trigger.
            recordingClip = e.RecordingClip;
		    lowQualityClip = e.LowQualityClip;

            HandleScheduleTriggered(e, GetRecordingClipToUse());
		}

	    private RecordingClip GetRecordingClipToUse()
	    {
	        // High quality picks the full recording clip; otherwise the low-quality clip is used.
	        return IsHighQualitySelected ? recordingClip : lowQualityClip;
	    }
	}
}
