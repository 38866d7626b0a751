/*
 * Drives one camera's item in a playback view: a muted player in IFramesOnly mode that follows a
 * shared clock and shows search progress for its camera. Once loaded, it listens to the clock's
 * ticks and to the playback service's search status updates and schedule triggers, filtering the
 * latter two by camera id. OnUnloaded removes the same three handlers, so the two calls must stay
 * paired. Each tick while playing measures how far the video has drifted from the clock and seeks
 * to close the gap. Any change of status re-raises every property notification, which refreshes
 * IsReflectingStatus.
 */
using System;
using System.Windows.Input;
using LantaRia;
using CameraCompanion.Components.Media;
using Telvonex.UI.Mvvm;
using Autofac;
using Services.Components.Cameras;
using Services.Components.Playback;
using Services.Components.Playback.Scheduling;
using Telvonex.Core.Contracts;
using Telvonex.UI.UIDispatcher;
using Services.Components.Recordings;
using CameraCompanion.Components.Status;
using Telvonex.Core.Logging;

namespace CameraCompanion.Components.Recordings
{
    public class ItemPlaybackControlViewModel : PlaybackControlViewModel, IItemPlaybackControlViewModel
    {
        /// <summary>
        /// Base of the allowed drift between video and clock, scaled by the playback speed ratio in
        /// IsLagWithinThresholds, so at speed 2 the limit is 8 seconds.
        /// </summary>
        private const int LagLimitSeconds = 4;
        private readonly IClockService clockService;
        private readonly IPlaybackService playbackService;
        private readonly PropertyObserver<IPlaybackStatusControlViewModel> statusObserver;
        private Camera camera;

        public ItemPlaybackControlViewModel(IPlaybackService playbackService,
                                            IDispatcherService dispatcherService,
                                            IPlaybackStatusControlViewModel statusControlViewModel,
                                            Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider,
                                            IThumbnailDisplayService thumbnailDisplayService,
                                            IClockService clockService,
                                            Camera camera)
            : base(playbackService, dispatcherService, statusControlViewModel,
                playbackVideoViewModelProvider, thumbnailDisplayService, true)
        {
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(clockService, "clockService");

            this.camera = camera;
            this.clockService = clockService;
            this.playbackService = playbackService;

            LogInstance.Info("");

            // Item players start muted and in IFramesOnly quality mode, unlike the main player's
            // QualityDependent mode.
            Volume = 0;
            QualityMode = H264QualityMode.IFramesOnly;

            statusObserver = new PropertyObserver<IPlaybackStatusControlViewModel>(StatusControlViewModel);
            // Any change to the status view model's Status re-raises all property notifications
            // through StatusChanged.
            statusObserver.RegisterHandler(x => x.Status, StatusChanged);

            PlayPauseCommand = new RelayCommand(PlayPause);
        }

        public override Camera Camera
        {
            get { return camera; }
        }

        public string CameraName
        {
            get { return camera.Name; }
        }

        public bool IsReflectingStatus
        {
            get
            {
                // True only when a status is set and it is none of the six listed status types; a
                // null status gives false.
                return StatusControlViewModel.Status != null
                       && !(StatusControlViewModel.Status is NoRecordingAvailableStatus)
                       && !(StatusControlViewModel.Status is RecordingAvailableNoStreamingAllowedStatus)
                       && !(StatusControlViewModel.Status is TextStatus)
                       && !(StatusControlViewModel.Status is InvalidCredentialsStatus)
                       && !(StatusControlViewModel.Status is NoContactStatus)
                       && !(StatusControlViewModel.Status is EmptyStatus);
            }
        }

        public ICommand PlayPauseCommand { get; private set; }

        public void UpdateCamera(Camera updatedCamera)
        {
            // Swaps the camera in place and refreshes every bound property, so Camera and
            // CameraName show the new camera.
            camera = updatedCamera;
            NotifyAllPropertiesChanged();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // These three subscriptions are undone one for one in OnUnloaded, so load and unload
            // cycles do not stack handlers.
            clockService.Tick += ClockTick;
            PlaybackService.SearchStatusUpdated += SearchStatusUpdated;
            PlaybackService.ScheduleTriggered += OnScheduleTriggered;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            clockService.Tick -= ClockTick;
            PlaybackService.SearchStatusUpdated -= SearchStatusUpdated;
            PlaybackService.ScheduleTriggered -= OnScheduleTriggered;
        }

        private void PlayPause()
        {
            // Acts only when this item's camera is the service's selected camera; otherwise the
            // command does nothing. Any state other than Playing counts as not playing and starts
            // playback.
            if (playbackService.SelectedCamera == camera)
            {
                if (playbackService.CurrentState != PlaybackState.Playing)
                {
                    playbackService.Play();
                }
                else
                {
                    playbackService.Pause();
                }
            }
        }

        private void StatusChanged(IPlaybackStatusControlViewModel statusViewModel)
        {
            NotifyAllPropertiesChanged();
        }

        private void ClockTick(object sender, TickEventArgs e)
        {
            // Runs only for continuation ticks while the video reports Playing; other ticks and
            // other video states never cause a seek.
            if (PlaybackVideoControlViewModel != null && e.IsContinuation && PlaybackVideoControlViewModel.ActualState == ActualState.Playing)
            {
                var actualPosition = PlaybackVideoControlViewModel.AbsolutePosition;
                // Positive lag means the video is ahead of the clock: video at 10:00:07 and clock
                // at 10:00:02 give a lag of 5 s.
                var lag = actualPosition - e.Position;

                var isLagWithinThresholds = IsLagWithinThresholds(lag);

                if (!isLagWithinThresholds)
                {
                    LogInstance.Debug("Lag: {0} is not accepted.", lag);
                    // Seeks back by the lag in the video's own position: Position 30 s with a lag
                    // of 5 s becomes 25 s, which lines AbsolutePosition up with the clock.
                    PlaybackVideoControlViewModel.ChangePosition(PlaybackVideoControlViewModel.Position - lag);
                }
            }
        }

        private bool IsLagWithinThresholds(TimeSpan lag)
        {
            // With speed ratio 0.5 the limit is 2 s, so a lag of 3 s or -3 s is out of range.
            var lagLimit = TimeSpan.FromSeconds(LagLimitSeconds*PlaybackService.SpeedRatio);
            if (lag > lagLimit || lag < -lagLimit)
            {
                var timeSinceLastFrame = PlaybackVideoControlViewModel.TimeSinceLastFrame();
                // Out-of-range lag is rejected only when a frame arrived more recently than the
                // limit; with no frame time known, or an older last frame, the lag is accepted and
                // no seek happens.
                if (timeSinceLastFrame != null && timeSinceLastFrame < lagLimit)
                {
                    return false;
                }
            }
            return true;
        }

        private void SearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            // Updates for other cameras are ignored.
            if (Camera.Id == e.CameraId)
            {
                switch (e.SearchStatus)
                {
                    // Scheduled and Searching both show the searching state, Ready passes the
                    // scheduler result on, and any other value fails an assertion and changes
                    // nothing.
                    case SearchStatus.Scheduled:
                    case SearchStatus.Searching:
                        StatusControlViewModel.ReportSearching();
                        break;
                    case SearchStatus.Ready:
                        StatusControlViewModel.ReportSearchResult(e.SchedulerResult);
                        break;
                    default:
                        Asserter.Fail("Unknown search status: {0}", e.SearchStatus);
                        break;
                }
            }
        }

        private void OnScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
        {
            if (Camera == null || e.CameraId != Camera.Id)
            {
                return;
            }
            // The item player always gets the trigger's low-quality clip.
            HandleScheduleTriggered(e, e.LowQualityClip);
        }
    }
}
