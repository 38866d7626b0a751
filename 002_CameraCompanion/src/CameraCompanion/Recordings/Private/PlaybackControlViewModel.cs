using LantaRia;

using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;

using CameraCompanion.Media.Status;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Thumbnails;
using VideoInThumbnailsEventArgs = CameraCompanion.LiveView.Thumbnails.Private.VideoInThumbnailsEventArgs;

using Microsoft.Win32;

using System;
using System.Linq.Expressions;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// Abstract class for <see cref="IPlaybackControlViewModel"/>.
    /// </summary>
    internal abstract class PlaybackControlViewModel : ViewModelBase, IPlaybackControlViewModel
    {
        #region Public Properties

        /// <summary>
        /// Gets camera info on related video which is in playback.
        /// </summary>
        public abstract Cameras.Camera Camera { get; }

        /// <summary>
        /// Gets position time of related video which is in playback.
        /// </summary>
        public Nullable<DateTime> AbsolutePosition
        {
            get
            {
                // Null when no video view model exists, and that always includes a selected
                // control.
                if (PlaybackVideoControlViewModel != null)
                {
                    return PlaybackVideoControlViewModel.AbsolutePosition;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets height of current video playback.
        /// </summary>
        public double NaturalVideoHeight => IsSelected ? PlaybackService.GetMainVideoClipHeight() : 0;
        /// <summary>
        /// Gets width of current video playback.
        /// </summary>
        public double NaturalVideoWidth => IsSelected ? PlaybackService.GetMainVideoClipWidth() : 0;

        /// <summary>
        /// Gets view model for playback status.
        /// </summary>
        public IPlaybackStatusControlViewModel StatusControlViewModel => statusControlViewModel;

        /// <summary>
        /// Gets or sets view model for playback video.
        /// </summary>
        public IPlaybackVideoControlViewModel PlaybackVideoControlViewModel
        {
            get { return Get<IPlaybackVideoControlViewModel>(); }
            private set
            {
                Set(value);
                // Derived properties such as HasAudio and AbsolutePosition read this view model,
                // so every binding is refreshed.
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Tells whether video is carrying audio information or not.
        /// </summary>
        public bool HasAudio => PlaybackVideoControlViewModel != null && PlaybackVideoControlViewModel.HasAudio;

        /// <summary>
        /// Indicates whether this control should reuse its control or not.
        /// </summary>
        public bool ReuseControl
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets audio volume level of playing video.
        /// </summary>
        public int Volume
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the quality mode of the recording
        /// </summary>
        public H264QualityMode QualityMode
        {
            get { return Get<H264QualityMode>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets a value indicating whether a new stream is allowed to start.
        /// </summary>
        public virtual bool NewStreamAllowed => thumbnailDisplayService.ShowVideoInThumbnails;

        /// <summary>
        /// Gets or sets a value indicating whether this camera is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get { return Get<bool>(); }

            set
            {
                Set(value);

                // A selected control never owns a video view model. Its own playback stops here,
                // and StartPlayback then only reports Playing status.
                if (value)
                {
                    StopPlayback();
                }
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the object of <see cref="IPlaybackService"/>, for accessing camera related services.
        /// </summary>
        protected IPlaybackService PlaybackService { get; private set; }

        /// <summary>
        /// Gets the object of <see cref="ILog"/>, for logging informations as well as errors.
        /// </summary>
        protected ILog LogInstance => log;

        #endregion

        #region Constructor

        private readonly ILog log = Log.Create();

        /// <summary>
        /// Initializes an instance of the <see cref="PlaybackControlViewModel"/> class.
        /// </summary>
        /// <param name="playbackService">Way to access to application service.</param>
        /// <param name="dispatcherService">Service for UI thread dispatching.</param>
        /// <param name="statusControlViewModel">ViewModel of status control.</param>
        /// <param name="playbackVideoViewModelProvider">ViewModel of playback video control.</param>
        /// <param name="thumbnailDisplayService">Service for listening on thumbnail display events.</param>
        protected PlaybackControlViewModel(
            IPlaybackService playbackService,
            IDispatcherService dispatcherService,
            IPlaybackStatusControlViewModel statusControlViewModel,
            Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider,
            IThumbnailDisplayService thumbnailDisplayService,
            bool isThumbnail)
        {
            PlaybackService = playbackService;
            this.dispatcherService = dispatcherService;
            this.statusControlViewModel = statusControlViewModel;
            this.playbackVideoViewModelProvider = playbackVideoViewModelProvider;
            this.thumbnailDisplayService = thumbnailDisplayService;
            this.isThumbnail = isThumbnail;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// On load of the user control.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            // Every handler attached here is removed in OnUnloaded. SystemEvents is static and
            // would otherwise keep this view model alive.
            PlaybackService.SpeedRatioChanged += SpeedRatioChanged;
            SystemEvents.PowerModeChanged += PowerModeChanged;
            thumbnailDisplayService.VideoInThumbnailsChanged += VideoInThumbnailsChanged;
        }

        /// <summary>
        /// On unload of the user control.
        /// </summary>
        public override void OnUnloaded()
        {
            base.OnUnloaded();

            PlaybackService.SpeedRatioChanged -= SpeedRatioChanged;
            // Leaving the view also stops the shared playback service.
            PlaybackService.Stop();
            SystemEvents.PowerModeChanged -= PowerModeChanged;
            thumbnailDisplayService.VideoInThumbnailsChanged -= VideoInThumbnailsChanged;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// On updates,when current video position changes.
        /// </summary>
        protected virtual void PositionUpdated()
        {
        }

        /// <summary>
        /// On start of the playback.
        /// </summary>
        protected virtual void PlaybackStarted()
        {
            // Both a selected control and a control not allowed a new stream show the no-stream
            // status.
            if (IsSelected)
            {
                statusControlViewModel.ReportNoStream();
            }

            if (!NewStreamAllowed)
            {
                StatusControlViewModel.ReportNoStream();
            }
        }

        /// <summary>
        /// On end of the playback.
        /// </summary>
        protected virtual void PlaybackEnded()
        {
        }

        /// <summary>
        /// Stops video playing.
        /// </summary>
        protected void StopPlayback()
        {
            // Handlers and the observer are removed before the reference is cleared, so the
            // released video view model can no longer call back into this one.
            if (PlaybackVideoControlViewModel != null)
            {
                videoViewModelObserver.UnregisterHandler(viewModel => viewModel.ActualState);
                videoViewModelObserver = null;

                PlaybackVideoControlViewModel.PositionChanged -= HandlePositionChanged;
                PlaybackVideoControlViewModel.PlaybackEnded -= HandlePlaybackEnded;
                PlaybackVideoControlViewModel.ReuseControl = false;
                PlaybackVideoControlViewModel.ConnectionUrl = null;
                // Setting null refreshes all properties through the setter.
                PlaybackVideoControlViewModel = null;
            }
        }

        /// <summary>
        /// On triggering the schedule.
        /// </summary>
        protected virtual void HandleScheduleTriggered(ScheduleTriggeredEventArgs e, RecordingClip recordingClip)
        {
            // All state changes run on the UI thread through the dispatcher.
            dispatcherService.DispatchOnUIThread(() =>
            {
                if (e.Trigger == ScheduleTrigger.NoRecordingAvailable ||
                    e.Trigger == ScheduleTrigger.BeforePlayback)
                {
                    StatusControlViewModel.ReportNoRecording();
                    StopPlayback();
                }
                else if (PlaybackVideoControlViewModel == null)
                {
                    // Offset into the recording. Example: a recording starting at 10:00:00 with a
                    // playback start of 10:02:30 gives a position of 2:30.
                    TimeSpan position = e.PlaybackStart - recordingClip.RecordingStartTime;
                    log.Info("Starting playback from position {0}, for camera: {1}", position, Camera);
                    StartPlayback(recordingClip, position);
                }
                else if (PlaybackVideoControlViewModel.IsPlayingRecording(recordingClip))
                {
                    // A continuation leaves the running playback untouched; only a jump seeks.
                    if (!e.IsContinuation)
                    {
                        if (NewStreamAllowed)
                        {
                            TimeSpan position = e.PlaybackStart - recordingClip.RecordingStartTime;
                            log.Info("Changing position to {0}, for camera: {1}", position, Camera);
                            PlaybackVideoControlViewModel.ChangePosition(position);
                            PlaybackStarted();
                        }
                        else
                        {
                            StatusControlViewModel.ReportNoStream();
                            StopPlayback();
                        }
                    }
                }
                else
                {
                    if (NewStreamAllowed)
                    {
                        TimeSpan position = e.PlaybackStart - recordingClip.RecordingStartTime;
                        log.Info("Changing position to {0} in new recording, for camera: {1}", position, Camera);
                        ChangeRecording(recordingClip, position);
                    }
                    else
                    {
                        StatusControlViewModel.ReportNoStream();
                        StopPlayback();
                    }
                }

                // The branches above may have replaced or cleared the video view model, so all
                // bindings are refreshed.
                NotifyAllPropertiesChanged();
            });
        }

        /// <summary>
        /// Changes video recording clipping.
        /// </summary>
        protected void ChangeRecording(RecordingClip recordingClip, TimeSpan position)
        {
            // The video view model is dereferenced here, so it must be set before this is called.
            Log.Debug("Changing recording for camera: {0}, Previous Camera: {1}",
                Camera, PlaybackVideoControlViewModel.Camera, Camera == PlaybackVideoControlViewModel.Camera);

            // The same camera switches the clip in place, while a different camera needs a new
            // video view model.
            if (Camera == PlaybackVideoControlViewModel.Camera)
            {
                PlaybackVideoControlViewModel.ChangeRecordingClip(recordingClip, position);
                PlaybackStarted();
            }
            else
            {
                StartPlayback(recordingClip, position);
            }
        }

        void StartPlayback(RecordingClip clip, TimeSpan position)
        {
            // When no new stream is allowed, any current stream is dropped as well.
            if (!NewStreamAllowed)
            {
                StatusControlViewModel.ReportNoStream();
                StopPlayback();
                return;
            }

            if (IsSelected)
            {
                StatusControlViewModel.ReportVideoControlStatus(ActualState.Playing);
            }
            else
            {
                // The previous video view model and its handlers are released before it is
                // replaced.
                StopPlayback();

                var parameters = new PlaybackVideoParameters(statusControlViewModel, Camera, clip, isThumbnail);
                PlaybackVideoControlViewModel = playbackVideoViewModelProvider(parameters);
                // Position, speed, volume and quality are copied from this control so the new
                // video matches the shared playback state.
                PlaybackVideoControlViewModel.ChangePosition(position);
                PlaybackVideoControlViewModel.ReuseControl = true;
                PlaybackVideoControlViewModel.SpeedRatio = PlaybackService.SpeedRatio;
                PlaybackVideoControlViewModel.Volume = Volume;
                PlaybackVideoControlViewModel.QualityMode = QualityMode;
                PlaybackVideoControlViewModel.PlaybackEnded += HandlePlaybackEnded;
                PlaybackVideoControlViewModel.PositionChanged += HandlePositionChanged;

                // ActualState changes go to the status control, and HasAudio changes are raised
                // again on this view model.
                videoViewModelObserver = new PropertyObserver<IPlaybackVideoControlViewModel>(PlaybackVideoControlViewModel);
                videoViewModelObserver.RegisterHandler(viewModel => viewModel.ActualState, ActualStateChanged);
                videoViewModelObserver.RegisterHandler(viewModel => viewModel.HasAudio,
                    vm => OnPropertiesChanged(() => HasAudio));

                PlaybackStarted();
            }
        }

        #endregion

        #region Event Handlers

        private void HandlePlaybackEnded(object sender, EventArgs e)
        {
            PlaybackEnded();
        }

        private void HandlePositionChanged(object sender, EventArgs e)
        {
            PositionUpdated();
        }

        private void SpeedRatioChanged(object sender, EventArgs e)
        {
            // We only need this event for historical playback videos since live'll anyways be in normal mode
            if (PlaybackVideoControlViewModel != null)
            {
                PlaybackVideoControlViewModel.SpeedRatio = PlaybackService.SpeedRatio;
                statusControlViewModel.ReportSpeedRatio(PlaybackService.SpeedRatio);
            }
        }

        private void ActualStateChanged(IPlaybackVideoControlViewModel videoViewModel)
        {
            statusControlViewModel.ReportVideoControlStatus(videoViewModel.ActualState);
        }

        private void PowerModeChanged(object sender, PowerModeChangedEventArgs eventArgs)
        {
            // Stop playback when the computer goes to suspend.
            if (eventArgs.Mode == PowerModes.Suspend)
            {
                // Only the playback service stops here; the video view model stays attached.
                PlaybackService.Stop();
            }
        }

        private void VideoInThumbnailsChanged(object sender, VideoInThumbnailsEventArgs e)
        {
            statusControlViewModel.StopProgress();
        }

        #endregion

        #region Private Readonly Fields

        private readonly IPlaybackStatusControlViewModel statusControlViewModel;
        readonly System.Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider;
        readonly IThumbnailDisplayService thumbnailDisplayService;
        readonly IDispatcherService dispatcherService;
        readonly bool isThumbnail;

        #endregion

        #region Private Fields

        /// <summary>
        /// Created in StartPlayback and cleared in StopPlayback together with the video view model,
        /// so it is non-null exactly while that view model is set.
        /// </summary>
        PropertyObserver<IPlaybackVideoControlViewModel> videoViewModelObserver;
        #endregion
    }
}
