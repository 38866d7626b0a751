namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using Devices.Parameters;
    using Media.Status;
    using Media.StreamingSessions;
    using Media.StreamProfiles;
    using Media.Video;

    /// <summary>
    ///     The view model for the <see cref="ThumbnailVideoControl" />.
    /// </summary>
    internal class ThumbnailVideoControlViewModel : VideoControlViewModelBase, IThumbnailVideoControlViewModel
    {
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        private readonly Telvonex.UI.Mvvm.PropertyObserver<ICameraStatusControlViewModel> statusObserver;

        /// <summary>
        ///     Creates a new instance of the <see cref="ThumbnailVideoControlViewModel" /> class.
        /// </summary>
        /// <param name="parameters">The video control view model parameters.</param>
        /// <param name="streamingSessionService">The streaming session service.</param>
        /// <param name="parametersCache">The parameters cache.</param>
        /// <param name="cameraStatusControlViewModel">The camera status control view model.</param>
        /// <param name="urlBuilder">A service to build urls.</param>
        /// <param name="streamProfileNameBuilder">The streaming profile name builder.</param>
        /// <param name="reconnectionTimer">The reconnection timer.</param>
        /// <param name="thumbnailDisplayService">The thumbnail display service.</param>
        public ThumbnailVideoControlViewModel(
            VideoControlViewModelParameters parameters,
            IStreamingSessionService streamingSessionService,
            IDeviceParametersCache parametersCache,
            ICameraStatusControlViewModel cameraStatusControlViewModel,
            IUrlBuilder urlBuilder,
            IStreamProfileSettingsService streamProfileNameBuilder,
            IReconnectionTimer reconnectionTimer,
            IThumbnailDisplayService thumbnailDisplayService)
            : base(
                parameters,
                streamingSessionService,
                parametersCache,
                cameraStatusControlViewModel,
                urlBuilder,
                streamProfileNameBuilder,
                reconnectionTimer)
        {
            this.thumbnailDisplayService = thumbnailDisplayService;
            // Status and waiting changes re-notify every property, because IsShowingVideo and the
            // status display depend on them.
            this.statusObserver = new Telvonex.UI.Mvvm.PropertyObserver<ICameraStatusControlViewModel>(
                this.CameraStatusControlViewModel);
            this.statusObserver.RegisterHandler(
                scv => scv.Status, 
                a =>
                {
                    this.NotifyAllPropertiesChanged();
                });
            this.statusObserver.RegisterHandler(scv => scv.IsWaiting, a => this.NotifyAllPropertiesChanged());
        }

        /// <summary>
        ///     Gets a value indicating whether multiple video streams are
        ///     allowed to be run at the same time (true) or not (false).
        /// </summary>
        public bool IsMultipleStreamsAllowed => this.thumbnailDisplayService.ShowVideoInThumbnails;

        /// <summary>
        ///     Gets or sets a value indicating whether this thumbnail
        ///     preview panel is selected (true) or not (false).
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);

                // Selecting a thumbnail starts live view only when streaming in thumbnails is
                // allowed. Deselecting does not stop the stream.
                if (this.IsAllowedToStart && value)
                {
                    // The start is not awaited, so the setter returns before the stream is
                    // running.
                    this.StartLiveViewAsync().FailOnFaulted();
                }

                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        ///     Gets a value indicating whether video is being shown in the
        ///     view (true) or not (false).
        /// </summary>
        public bool IsShowingVideo => this.IsAllowedToStart && this.CameraStatusControlViewModel.IsShowingVideo;

        /// <summary>
        ///     Gets a value indicating whether live view is allowed to start (true) or not (false).
        /// </summary>
        protected override bool IsAllowedToStart => this.IsMultipleStreamsAllowed;

        /// <summary>
        ///     When this view model is loaded this method will be called.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            // The subscription is removed in OnUnloaded, so the single instance service does not
            // keep an unloaded thumbnail alive.
            this.thumbnailDisplayService.VideoInThumbnailsChanged += this.OnVideoInThumbnailsChanged;
        }

        /// <summary>
        ///     When this view model is unloaded this method will be called.
        /// </summary>
        public override void OnUnloaded()
        {
            base.OnUnloaded();
            this.thumbnailDisplayService.VideoInThumbnailsChanged -= this.OnVideoInThumbnailsChanged;
        }

        private void OnVideoInThumbnailsChanged(object sender, VideoInThumbnailsEventArgs e)
        {
            if (e.IsShowingVideo)
            {
                // Connecting is reported before the start, so the status shows progress while the
                // stream opens.
                this.CameraStatusControlViewModel.ReportConnecting();
                this.StartLiveViewAsync().FailOnFaulted();
            }
            else
            {
                // The stream is stopped before the status is set, so "no streaming allowed" is not
                // replaced by a status from the running stream.
                this.StopLiveView();
                this.CameraStatusControlViewModel.ReportNoStreamingAllowed();
            }

            this.NotifyAllPropertiesChanged();
        }
    }
}
