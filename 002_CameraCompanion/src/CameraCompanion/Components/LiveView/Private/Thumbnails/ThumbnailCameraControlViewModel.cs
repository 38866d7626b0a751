/*
 * Drives one camera tile in the thumbnails view. Whether the tile streams depends on a global
 * thumbnail-video switch held by the display service, and what it shows is derived from the status
 * view model it shares with the base class. A property observer re-raises all bindings whenever
 * the status or the waiting flag changes. Selecting the tile starts live view only while the
 * switch is on, and the service's change event starts or stops streaming. OnLoaded subscribes to
 * that event and OnUnloaded unsubscribes, so the tile reacts to switch changes only between those
 * two calls.
 */
namespace CameraCompanion.Components.LiveView.Private.Thumbnails
{
    using CameraCompanion.Components.Media;
    using JetBrains.Annotations;
    using Telvonex.UI.Mvvm;
    using Services.Components.CameraCapabilities;
    using Services.Components.LiveView;
    using Services.Components.StreamingSessions;
    using Services.Components.StreamProfiles;
    using StatusBase = CameraCompanion.Components.Status;

    /// <summary>
    /// ViewModel for a camera control used in Thumbnails View.
    /// </summary>
    [UsedImplicitly]
    internal class ThumbnailCameraControlViewModel : CameraControlViewModelBase, IThumbnailCameraControlViewModel
    {
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        /// <summary>
        /// Holds the handlers registered in the constructor that watch the status view model.
        /// </summary>
        private readonly PropertyObserver<ICameraStatusControlViewModel> statusObserver;

        public ThumbnailCameraControlViewModel(
                CameraControlViewModelParameters parameters,
                IStreamingSessionService streamingSessionService,
                ICapabilitiesService capabilitiesService,
                ICameraStatusControlViewModel cameraStatusControlViewModel,
                IUrlBuilder urlBuilder,
                IStreamProfileSettingsService streamProfileSettingsService,
                IReconnectionTimer reconnectionTimer,
                IThumbnailDisplayService thumbnailDisplayService)
        : base(
                parameters,
                streamingSessionService,
                capabilitiesService,
                cameraStatusControlViewModel,
                urlBuilder,
                streamProfileSettingsService,
                reconnectionTimer)
        {
            this.thumbnailDisplayService = thumbnailDisplayService;

            // Observes the status view model exposed by the base class, which is the one passed to
            // the base constructor.
            this.statusObserver = new PropertyObserver<ICameraStatusControlViewModel>(this.CameraStatusControlViewModel);

            // Any change to Status or IsWaiting re-raises every property because IsShowingVideo
            // depends on both.
            this.statusObserver.RegisterHandler(scv => scv.Status, _ => this.NotifyAllPropertiesChanged());
            this.statusObserver.RegisterHandler(scv => scv.IsWaiting, _ => this.NotifyAllPropertiesChanged());
        }

        /// <summary>
        /// Gets a value indicating whether multiple streaming of videos allowed.
        /// </summary>
        public bool IsMultipleStreamsAllowed
        {
            get
            {
                return this.thumbnailDisplayService.ShowVideoInThumbnails;
            }
        }

        /// <summary>
        /// Marks whether this camera is selected in the UI.
        /// If set to true, the camera is allowed to start.
        /// </summary>
        [UsedImplicitly]
        public bool IsSelected
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                // The value is stored before the start check. Selecting while the switch is on
                // starts live view, and deselecting does not stop live view in this setter.
                this.Set(value);

                if (this.IsAllowedToStart)
                {
                    if (value)
                    {
                        // A setter cannot await, so the start task is handed to FailOnFaulted
                        // instead of being awaited.
                        this.StartLiveViewAsync().FailOnFaulted();
                    }
                }

                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this camera is showing video.
        /// </summary>
        public bool IsShowingVideo
        {
            get
            {
                // True only when the status is set, is none of the five non-video status types, is
                // not waiting, and the switch is on; for example, a NoContactStatus gives false
                // even with the switch on.
                return this.CameraStatusControlViewModel.Status != null
                       && !(this.CameraStatusControlViewModel.Status is StatusBase.NoRecordingAvailableStatus)
                       && !(this.CameraStatusControlViewModel.Status is StatusBase.RecordingAvailableNoStreamingAllowedStatus)
                       && !(this.CameraStatusControlViewModel.Status is StatusBase.TextStatus)
                       && !(this.CameraStatusControlViewModel.Status is StatusBase.InvalidCredentialsStatus)
                       && !(this.CameraStatusControlViewModel.Status is StatusBase.NoContactStatus)
                       && !this.CameraStatusControlViewModel.IsWaiting
                       && this.IsAllowedToStart;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the camera control is allowed to start.
        /// </summary>
        protected override bool IsAllowedToStart
        {
            get
            {
                // Ties the base class's start rule to the global switch, so IsAllowedToStart and
                // IsMultipleStreamsAllowed always agree.
                return this.IsMultipleStreamsAllowed;
            }
        }

        /// <summary>
        /// View was loaded in the UI.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            this.thumbnailDisplayService.VideoInThumbnailsChanged += this.OnVideoInThumbnailsChanged;
        }

        /// <summary>
        /// View was unloaded from the UI.
        /// </summary>
        public override void OnUnloaded()
        {
            base.OnUnloaded();

            // Removing the handler stops the service from calling back into a tile that has left
            // the UI and from holding a reference to it.
            this.thumbnailDisplayService.VideoInThumbnailsChanged -= this.OnVideoInThumbnailsChanged;
        }

        private void OnVideoInThumbnailsChanged(object sender, VideoInThumbnailsEventArgs e)
        {
            if (e.IsShowingVideo)
            {
                // Switching on reports the connecting state first and then starts live view,
                // whether or not the tile is selected.
                this.CameraStatusControlViewModel.ReportConnecting();
                    
                this.StartLiveViewAsync().FailOnFaulted();
            }
            else
            {
                // Switching off stops the stream before reporting that streaming is not allowed,
                // so the reported status matches the stopped stream.
                this.StopLiveView();

                this.CameraStatusControlViewModel.ReportNoStreamingAllowed();
            }

            this.NotifyAllPropertiesChanged();
        }
    }
}
