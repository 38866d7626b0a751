using LantaRia;

using Telvonex.Core.Contracts;
using Telvonex.Dewarp;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;

using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Thumbnails;

using Common.Settings;

using System;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// View model for the main playback control
    /// </summary>
    internal class MainPlaybackControlViewModel : PlaybackControlViewModel, IMainPlaybackControlViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes an instance of the <see cref="MainPlaybackControlViewModel"/> class.
        /// </summary>
        /// <param name="playbackService">The way to access application service.</param>
        /// <param name="dispatcherService">The dispatcher service.</param>
        /// <param name="statusControlViewModelProvider">The object provider of status control.</param>
        /// <param name="playbackVideoViewModelProvider">The object provider of playback video control.</param>
        /// <param name="preferHigherQualityVideoSetting">The higher quality settings.</param>
        /// <param name="thumbnailDisplayService">The object of thumbnail display service.</param>
        /// <param name="clockService">The object of the clock service.</param>
        public MainPlaybackControlViewModel(
            IPlaybackService playbackService,
            IDispatcherService dispatcherService,
            Func<bool, IPlaybackStatusControlViewModel> statusControlViewModelProvider,
            Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider,
            IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting,
            IThumbnailDisplayService thumbnailDisplayService,
            IClockService clockService)
            : base(playbackService, dispatcherService, statusControlViewModelProvider(false), playbackVideoViewModelProvider, thumbnailDisplayService, false)
        {
            clockService.RequiresNotNull(nameof(clockService));

            this.clockService = clockService;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            LogInstance.Info("");
            // Playback starts in adaptive quality mode.
            QualityMode = H264QualityMode.Adaptive;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the camera associated with this control.
        /// </summary>
        public override Cameras.Camera Camera => PlaybackService.SelectedCamera;

        /// Gets a value indicating whether a new stream is allowed to start.
        public override bool NewStreamAllowed => true;

        /// <summary>
        /// Gets the dewarp data associated with this control.
        /// </summary>
        public DewarpData DewarpData => PlaybackVideoControlViewModel == null ? null : PlaybackVideoControlViewModel.DewarpData;

        /// <summary>
        /// Get/sets the quality used in playback.
        /// </summary>
        public bool IsHighQualitySelected
        {
            get { return Get<bool>(); }

            set
            {
                // Returning early keeps an unchanged value from rewriting the setting and
                // reloading the recording.
                if (IsHighQualitySelected == value) return;

                Set(value);
                preferHigherQualityVideoSetting.Value = value;

                ChangeRecordingQuality();
            }
        }

        /// <summary>
        /// Gets the string for toggle quality.
        /// </summary>
        public string QualityToggleText
        {
            get
            {
                return Properties.Resources.ContextMenu_QualityToggle;
            }
        }

        /// <summary>
        /// Tells whether is possible to take snapshot
        /// </summary>
        public bool CanTakeSnapshot()
        {
            return PlaybackVideoControlViewModel != null;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// On load of the control.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            // Restores the stored preference. The setter writes it back and may switch recordings
            // only if it differs from the current value.
            IsHighQualitySelected = preferHigherQualityVideoSetting.Value;

            // Subscribed on load and removed on unload; the two must stay paired, or repeated
            // loads attach duplicate handlers.
            PlaybackService.ScheduleTriggered += OnScheduleTriggered;
            PlaybackService.SelectedCameraChanged += HandleSelectedCameraChanged;

            // With no camera at load time, nothing can play, so status and playback are reset.
            if (PlaybackService.SelectedCamera == null)
            {
                StatusControlViewModel.ClearStatus();
                StatusControlViewModel.ReportVideoControlStatus(ActualState.None);
                StopPlayback();
            }

            // Re-applies the clock's current position after the handlers above are attached, so
            // any schedule it triggers reaches this control.
            clockService.MoveToPosition(clockService.Position);
        }

        /// <summary>
        /// On unload of the control.
        /// </summary>
        public override void OnUnloaded()
        {
            base.OnUnloaded();

            PlaybackService.ScheduleTriggered -= OnScheduleTriggered;
            PlaybackService.SelectedCameraChanged -= HandleSelectedCameraChanged;
        }

        /// <summary>
        /// On updates of the position of this control.
        /// </summary>
        protected override void PositionUpdated()
        {
            // Clock ticks are forwarded only while a video control exists to supply a position.
            if (PlaybackVideoControlViewModel != null)
                clockService.UpdateTick(PlaybackVideoControlViewModel.AbsolutePosition);
        }

        /// <summary>
        /// On starts of the playback.
        /// </summary>
        protected override void PlaybackStarted()
        {
            clockService.StartAcceptTickUpdates();
        }

        /// <summary>
        /// On ends of the playback.
        /// </summary>
        protected override void PlaybackEnded()
        {
            PlaybackService.NotifyPlaybackEnded();
        }

        #endregion

        #region Internal Methods

        private void ChangeRecordingQuality()
        {
            // Switches only when there is a position to resume from and a clip has been scheduled.
            // When both qualities share one recording, toggling would reload the same recording,
            // so it is skipped.
            if (AbsolutePosition.HasValue && recordingClip != null && recordingClip.RecordingId != lowQualityClip.RecordingId)
            {
                RecordingClip clipToUse = GetRecordingClipToUse();
                // The absolute time becomes an offset into the chosen clip. For example, an
                // absolute time of 10:05:30 in a clip starting at 10:00:00 resumes at 00:05:30.
                TimeSpan position = AbsolutePosition.Value - clipToUse.RecordingStartTime;
                ChangeRecording(clipToUse, position);
            }
        }

        #endregion

        #region Event Handlers

        private void HandleSelectedCameraChanged(object sender, EventArgs e)
        {
            if (PlaybackService.SelectedCamera == null)
            {
                StopPlayback();
                StatusControlViewModel.ClearStatus();
            }
        }

        private void OnScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
        {
            // Schedules for other cameras, or any schedule while no camera is selected, are
            // ignored.
            if (Camera == null || e.CameraId != Camera.Id) return;

            // Both clips are kept so that a later quality toggle can switch without waiting for a
            // new schedule.
            recordingClip = e.RecordingClip;
            lowQualityClip = e.LowQualityClip;

            HandleScheduleTriggered(e, GetRecordingClipToUse());
        }

        #endregion

        #region Private

        private RecordingClip GetRecordingClipToUse()
        {
            // High quality uses the full recording clip; otherwise the low-quality clip is used.
            return IsHighQualitySelected ? recordingClip : lowQualityClip;
        }

        #endregion

        #region Private Readonly Fields

        private readonly IClockService clockService;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;

        #endregion

        #region Private Fields

        private RecordingClip recordingClip;
        private RecordingClip lowQualityClip;

        #endregion

    }       
}
