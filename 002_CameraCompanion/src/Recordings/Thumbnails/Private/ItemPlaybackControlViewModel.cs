/*
 * Drives one camera's thumbnail in the playback view. It is built as a thumbnail with volume zero
 * and a fixed quality mode. It refreshes all bound properties when its status view model's Status
 * changes or its camera is replaced. While loaded, it reacts to clock ticks, search status updates
 * and schedule triggers from the playback service, filters those events to its own camera by Id,
 * and uses clock ticks to keep its video position close to the clock position.
 */
using System;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Private;
using Telvonex.Core.Logging;
using CameraCompanion.Recordings.Playback.Scheduling;
using Telvonex.UI;
using System.Windows.Threading;
using CameraCompanion.Recordings.Thumbnails;

namespace CameraCompanion.Recordings.Thumbnails.Private
{
	internal class ItemPlaybackControlViewModel : PlaybackControlViewModel, IItemPlaybackControlViewModel
	{
        /// <summary>
        /// Base lag tolerance in seconds at normal speed; IsLagWithinThresholds scales it by the
        /// playback speed ratio.
        /// </summary>
        private const int LagLimitSeconds = 4;

        private const LantaRia.H264QualityMode ThumbnailQualityMode = (LantaRia.H264QualityMode)256;

		private Camera camera;
        private readonly IClockService clockService;

        private readonly IPlaybackService playbackService;

        public ItemPlaybackControlViewModel(IPlaybackService playbackService, IDispatcherService dispatcherService, IPlaybackStatusControlViewModel statusControlViewModel, Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel> playbackVideoViewModelProvider, IThumbnailDisplayService thumbnailDisplayService, IClockService clockService, Camera camera)
            : base(playbackService, dispatcherService, statusControlViewModel, playbackVideoViewModelProvider, thumbnailDisplayService, isThumbnail: true)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(clockService, nameof(clockService));

            this.camera = camera;
            this.clockService = clockService;
			this.playbackService = playbackService;

			LogInstance.Info("");

			Volume = 0;
			QualityMode = ThumbnailQualityMode;

            statusObserver = new PropertyObserver<IPlaybackStatusControlViewModel>(StatusControlViewModel);
            // Any change of the status view model's Status raises notifications for all
            // properties, which keeps IsShowingVideo, read from that view model, current.
            statusObserver.RegisterHandler(scv => scv.Status, sender => NotifyAllPropertiesChanged());

            PlayPauseCommand = new RelayCommand(PlayPause);
        }

        #region IPlaybackControlViewModel Members

        public override Camera Camera
        {
            get { return camera; }
        }

        #endregion

        #region IItemPlaybackControlViewModel Members

        public string CameraName
        {
            get { return camera.Name; }
        }

        public bool IsShowingVideo
        {
            get { return StatusControlViewModel.IsShowingVideo; }
        }

        public ICommand PlayPauseCommand { get; private set; }

        /// <summary>
        /// Replaces the stored camera, as UpdateCameras in the selection view model does, and
        /// notifies all bindings so CameraName and Camera refresh.
        /// </summary>
        public void UpdateCamera(Camera updatedCamera)
        {
            camera = updatedCamera;
            NotifyAllPropertiesChanged();
        }

		#endregion
		private readonly PropertyObserver<IPlaybackStatusControlViewModel> statusObserver;

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Handlers attached here are removed again in OnUnloaded.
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
			// Play and pause act only when the playback service's selected camera is this item's
			// camera, compared with ==; otherwise the command does nothing.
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

        private void ClockTick(object sender, TickEventArgs e)
        {
            // Correction applies only to a continuing tick while the video is actually playing.
            // Lag is how far the video's absolute position is ahead of the clock position, and a
            // rejected lag is subtracted from the video position to bring it back to the clock.
            if (PlaybackVideoControlViewModel != null && e.IsContinuation && PlaybackVideoControlViewModel.ActualState == CameraCompanion.Media.Video.ActualState.Playing)
            {
                var lag = PlaybackVideoControlViewModel.AbsolutePosition - e.Position;

                if (!IsLagWithinThresholds(lag))
                {
                    LogInstance.Debug("Lag: {0} is not accepted.", lag);
                    PlaybackVideoControlViewModel.ChangePosition(PlaybackVideoControlViewModel.Position - lag);
                }
            }
        }

        private bool IsLagWithinThresholds(TimeSpan lag)
        {
            // With LagLimitSeconds 4 and a speed ratio of 2, the limits are +8 and -8 seconds. A
            // lag of 10 seconds is rejected only if the last frame arrived less than 8 seconds
            // ago, so a stalled video is not repositioned.
            var backwardLimit = TimeSpan.FromSeconds(LagLimitSeconds * PlaybackService.SpeedRatio);
            var forwardLimit = TimeSpan.FromSeconds(LagLimitSeconds * PlaybackService.SpeedRatio) * (-1);

            if ((lag > backwardLimit || lag < forwardLimit) && PlaybackVideoControlViewModel.TimeSinceLastFrame() < backwardLimit)
            {
                return false;
            }
            return true;
        }

        private void SearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            if (Camera.Id != e.CameraId)
            {
               return;
            }

            // Searching and Scheduling both show the searching state, Completed shows the
            // scheduler result, and any other value fails an assertion.
            switch (e.SearchStatus)
            {
                case SearchStatus.Searching:
                case SearchStatus.Scheduling:
                    StatusControlViewModel.ReportSearching();
                    break;

                case SearchStatus.Completed:
					StatusControlViewModel.ReportSearchResult(e.SchedulerResult);
					break;
                default:
                    Asserter.Fail("Unknown search status: {0}", e.SearchStatus);
                    break;
            }

        }

        void OnScheduleTriggered(object sender, ScheduleTriggeredEventArgs e)
        {
			// Ignores triggers for other cameras, matched by Id, and returns early if no camera is
			// set.
			if (Camera == null || e.CameraId != Camera.Id)
			{
				return;
			}

			HandleScheduleTriggered(e, e.LowQualityClip);
        }
	}
}
