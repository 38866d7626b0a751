/*
 * Base view model for one camera's playback tile. It owns at most one video view model at a time:
 * StartPlayback creates it through the provider and StopPlayback detaches and drops it.
 * HandleScheduleTriggered runs on the UI thread and picks the action for each trigger: stop,
 * start, seek within the current clip, or switch clips. While IsSelected is true, the tile keeps
 * no video of its own, and its natural size comes from the playback service's main clip.
 * Subclasses supply Camera and may override the PlaybackStarted, PlaybackEnded and PositionUpdated
 * hooks.
 */
using System;
using System.Linq.Expressions;
using LantaRia;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Components.Media;
using CameraCompanion.Components.Status;
using Microsoft.Win32;
using Services.Components.Cameras;
using Services.Components.LiveView;
using Services.Components.Playback;
using Services.Components.Playback.Scheduling;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings
{
    public abstract class PlaybackControlViewModel : ViewModelBase, IPlaybackControlViewModel
    {
        private readonly ILog log = Log.Create();
        private readonly IPlaybackStatusControlViewModel statusControlViewModel;
        private readonly Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider;
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        private readonly IDispatcherService dispatcherService;
        private readonly bool isThumbnail;
        /// <summary>
        /// Non-null exactly while PlaybackVideoControlViewModel is non-null: it is created right
        /// after that view model in StartPlayback and cleared with it in StopPlayback.
        /// </summary>
        private PropertyObserver<IPlaybackVideoControlViewModel> videoViewModelObserver;


        protected PlaybackControlViewModel(IPlaybackService playbackService, IDispatcherService dispatcherService, IPlaybackStatusControlViewModel statusControlViewModel, Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider, IThumbnailDisplayService thumbnailDisplayService, bool isThumbnail)
        {
            this.PlaybackService = playbackService;
            this.dispatcherService = dispatcherService;
            this.statusControlViewModel = statusControlViewModel;
            this.playbackVideoViewModelProvider = playbackVideoViewModelProvider;
            this.thumbnailDisplayService = thumbnailDisplayService;
            this.isThumbnail = isThumbnail;
        }

        public abstract Camera Camera { get; }

        public DateTime? AbsolutePosition
        {
            // Null when no video view model exists, for example while the tile is selected or
            // stopped.
            get { return this.PlaybackVideoControlViewModel != null ? this.PlaybackVideoControlViewModel.AbsolutePosition : (DateTime?)null; }
        }

        public double NaturalVideoHeight
        {
            // Zero unless selected, since only the selected camera plays in the service's main
            // clip.
            get { return this.IsSelected ? this.PlaybackService.GetMainVideoClipHeight() : 0; }
        }

        public double NaturalVideoWidth
        {
            get { return this.IsSelected ? this.PlaybackService.GetMainVideoClipWidth() : 0; }
        }

        public IPlaybackStatusControlViewModel StatusControlViewModel
        {
            get { return this.statusControlViewModel; }
        }

        public IPlaybackVideoControlViewModel PlaybackVideoControlViewModel
        {
            get { return this.Get<IPlaybackVideoControlViewModel>("PlaybackVideoControlViewModel"); }
            private set
            {
                // NotifyAllPropertiesChanged follows so that derived values such as
                // AbsolutePosition and HasAudio refresh whenever the video view model is created
                // or dropped.
                this.Set(value, "PlaybackVideoControlViewModel");
                this.NotifyAllPropertiesChanged();
            }
        }

        public bool HasAudio
        {
            get { return this.PlaybackVideoControlViewModel != null && this.PlaybackVideoControlViewModel.HasAudio; }
        }

        public bool ReuseControl
        {
            get { return this.Get<bool>("ReuseControl"); }
            set { this.Set(value, "ReuseControl"); }
        }

        public int Volume
        {
            get { return this.Get<int>("Volume"); }
            // Volume and QualityMode are read only when StartPlayback creates a video view model,
            // so a change reaches the video only on the next start.
            set { this.Set(value, "Volume"); }
        }

        public H264QualityMode QualityMode
        {
            get { return this.Get<H264QualityMode>("QualityMode"); }
            set { this.Set(value, "QualityMode"); }
        }

        public virtual bool NewStreamAllowed
        {
            // By default a new stream is allowed only when video in thumbnails is switched on;
            // subclasses may override this.
            get { return this.thumbnailDisplayService.ShowVideoInThumbnails; }
        }

        public bool IsSelected
        {
            get { return this.Get<bool>("IsSelected"); }
            set
            {
                this.Set(value, "IsSelected");
                // A selected tile gives up its own stream, because the selected camera is shown
                // through the service's main video.
                if (value)
                {
                    this.StopPlayback();
                }
            }
        }

        protected IPlaybackService PlaybackService { get; private set; }

        protected ILog LogInstance
        {
            get { return this.log; }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            this.PlaybackService.SpeedRatioChanged += this.SpeedRatioChanged;
            SystemEvents.PowerModeChanged += this.PowerModeChanged;
            this.thumbnailDisplayService.VideoInThumbnailsChanged += VideoInThumbnailsChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            this.PlaybackService.SpeedRatioChanged -= this.SpeedRatioChanged;
            // Unloading stops the whole playback service, not only this tile's video.
            this.PlaybackService.Stop();
            SystemEvents.PowerModeChanged -= this.PowerModeChanged;
            this.thumbnailDisplayService.VideoInThumbnailsChanged -= VideoInThumbnailsChanged;
        }

        protected virtual void PositionUpdated()
        {
        }

        protected virtual void PlaybackStarted()
        {
            // Either condition reports NoStream on the status view model; when both hold, it is
            // reported twice.
            if (this.IsSelected)
            {
                this.statusControlViewModel.ReportNoStream();
            }

            if (!this.NewStreamAllowed)
            {
                this.StatusControlViewModel.ReportNoStream();
            }
        }

        protected virtual void PlaybackEnded()
        {
        }

        protected void StopPlayback()
        {
            if (this.PlaybackVideoControlViewModel != null)
            {
                // Handlers are detached before the reference is dropped, so the discarded video
                // view model raises no further callbacks into this tile.
                this.videoViewModelObserver.UnregisterHandler(viewModel => viewModel.ActualState);
                this.videoViewModelObserver = null;
                this.PlaybackVideoControlViewModel.PositionChanged -= this.HandlePositionChanged;
                this.PlaybackVideoControlViewModel.PlaybackEnded -= this.HandlePlaybackEnded;
                // ReuseControl is reset and ConnectionUrl cleared on the old video view model
                // before it is released.
                this.PlaybackVideoControlViewModel.ReuseControl = false;
                this.PlaybackVideoControlViewModel.ConnectionUrl = null;
                this.PlaybackVideoControlViewModel = null;
            }
        }

        protected virtual void HandleScheduleTriggered(ScheduleTriggeredEventArgs e, RecordingClip recordingClip)
        {
            this.dispatcherService.DispatchOnUIThread(() =>
            {
                // For NoRecordings or RecordingGap, playback stops. The NoRecording status is not
                // set while an invalid-credentials status is shown, so that status stays visible.
                if (e.Trigger == ScheduleTrigger.NoRecordings || e.Trigger == ScheduleTrigger.RecordingGap)
                {
                    if (!(StatusControlViewModel.Status is InvalidCredentialsStatus))
                        StatusControlViewModel.ReportNoRecording();

                    this.StopPlayback();
                }
                else
                {
                    if (this.PlaybackVideoControlViewModel == null)
                    {
                        // The offset into the clip is the trigger's start minus the clip's
                        // recording start. Example: a clip recorded from 10:00:00 with a playback
                        // start of 10:02:30 gives 00:02:30.
                        var position = e.PlaybackStart - recordingClip.RecordingStartTime;
                        this.log.Info("Starting playback from position {0}, for camera: {1}", position, this.Camera);
                        this.StartPlayback(recordingClip, position);
                    }
                    else if (this.PlaybackVideoControlViewModel.IsPlayingRecording(recordingClip))
                    {
                        // A continuation of the clip already playing needs no seek, so the running
                        // stream is left alone.
                        if (!e.IsContinuation)
                        {
                            if (this.NewStreamAllowed)
                            {
                                var position = e.PlaybackStart - recordingClip.RecordingStartTime;

                                this.log.Info("Changing position to {0}, for camera: {1}", position, this.Camera);

                                this.PlaybackVideoControlViewModel.ChangePosition(position);
                                this.PlaybackStarted();
                            }
                            else
                            {
                                StatusControlViewModel.ReportNoStream();
                                this.StopPlayback();
                            }
                        }
                    }
                    else
                    {
                        if (this.NewStreamAllowed)
                        {
                            var position = e.PlaybackStart - recordingClip.RecordingStartTime;

                            this.log.Info("Changing position to {0} in new recording, for camera: {1}", position, this.Camera);

                            this.ChangeRecording(recordingClip, position);
                        }
                        else
                        {
                            StatusControlViewModel.ReportNoStream();
                            this.StopPlayback();
                        }
                    }
                }

                // Runs after every branch, so bindings see the new video view model, status and
                // position.
                this.NotifyAllPropertiesChanged();
            });


        }

        /// <summary>
        /// Expects PlaybackVideoControlViewModel to be non-null, since it is dereferenced at once;
        /// HandleScheduleTriggered calls this only in that case.
        /// </summary>
        protected void ChangeRecording(RecordingClip recordingClip, TimeSpan position)
        {
            Log.Debug("Changing recording for camera: {0}, Previous Camera: {1}", this.Camera, this.PlaybackVideoControlViewModel.Camera, this.Camera == this.PlaybackVideoControlViewModel.Camera);

            // When the video already belongs to this Camera, the clip is swapped inside it.
            // Otherwise StartPlayback builds a new video view model.
            if (this.Camera == this.PlaybackVideoControlViewModel.Camera)
            {
                this.PlaybackVideoControlViewModel.ChangeRecordingClip(recordingClip, position);
                this.PlaybackStarted();
            }
            else
            {
                this.StartPlayback(recordingClip, position);
            }
        }

        private void StartPlayback(RecordingClip clip, TimeSpan position)
        {
            if (!this.NewStreamAllowed)
            {
                this.StatusControlViewModel.ReportNoStream();
                this.StopPlayback();
                return;
            }

            // A selected tile only reports Playing, since its video plays in the service's main
            // clip rather than in a view model of its own.
            if (this.IsSelected)
            {
                StatusControlViewModel.ReportVideoControlStatus(ActualState.Playing);
            }
            else
            {
                // Any previous video view model is detached first, so handlers are never attached
                // to two at once.
                this.StopPlayback();

                var parameters = new PlaybackVideoParameters(this.statusControlViewModel, this.Camera, clip, isThumbnail);

                this.PlaybackVideoControlViewModel = this.playbackVideoViewModelProvider(parameters);

                // The position is set before the events are hooked, so the initial seek does not
                // reach PositionUpdated through this tile's handler.
                this.PlaybackVideoControlViewModel.ChangePosition(position);
                this.PlaybackVideoControlViewModel.ReuseControl = true;
                this.PlaybackVideoControlViewModel.SpeedRatio = this.PlaybackService.SpeedRatio;
                this.PlaybackVideoControlViewModel.Volume = this.Volume;
                this.PlaybackVideoControlViewModel.QualityMode = this.QualityMode;
                this.PlaybackVideoControlViewModel.PlaybackEnded += this.HandlePlaybackEnded;
                this.PlaybackVideoControlViewModel.PositionChanged += this.HandlePositionChanged;
                this.videoViewModelObserver = new PropertyObserver<IPlaybackVideoControlViewModel>(this.PlaybackVideoControlViewModel);
                // Changes to the video's state go to the status view model, and HasAudio changes
                // are raised again as this tile's own HasAudio.
                this.videoViewModelObserver.RegisterHandler(viewModel => viewModel.ActualState, this.ActualStateChanged);
                this.videoViewModelObserver.RegisterHandler(viewModel => viewModel.HasAudio, vm => this.OnPropertiesChanged(() => this.HasAudio));

                this.PlaybackStarted();
            }
        }

        private void HandlePlaybackEnded(object sender, EventArgs e)
        {
            this.PlaybackEnded();
        }

        private void HandlePositionChanged(object sender, EventArgs e)
        {
            this.PositionUpdated();
        }

        private void SpeedRatioChanged(object sender, EventArgs e)
        {
            // Only an active video view model receives the new speed and reports it to the status
            // view model.
            if (this.PlaybackVideoControlViewModel != null)
            {
                this.PlaybackVideoControlViewModel.SpeedRatio = this.PlaybackService.SpeedRatio;
                this.statusControlViewModel.ReportSpeedRatio(this.PlaybackService.SpeedRatio);
            }
        }

        private void ActualStateChanged(IPlaybackVideoControlViewModel videoViewModel)
        {
            this.statusControlViewModel.ReportVideoControlStatus(videoViewModel.ActualState);
        }

        private void PowerModeChanged(object sender, PowerModeChangedEventArgs eventArgs)
        {
            // On system suspend the whole playback service is stopped.
            if (eventArgs.Mode == PowerModes.Suspend)
            {
                this.PlaybackService.Stop();
            }
        }

        private void VideoInThumbnailsChanged(object sender, VideoInThumbnailsEventArgs e)
        {
            // Turning thumbnail video on or off only stops the status progress indicator here.
            // Streams follow the new setting at the next trigger through NewStreamAllowed.
            this.statusControlViewModel.StopProgress();
        }
    }
}
