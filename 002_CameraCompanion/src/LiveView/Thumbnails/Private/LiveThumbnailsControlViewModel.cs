namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System.Collections.ObjectModel;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.LiveView.Private;

    /// <summary>
    ///     The view model for the <see cref="LiveThumbnailsControl" />.
    /// </summary>
    internal class LiveThumbnailsControlViewModel : ViewModelBase
    {
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        private readonly ISelectedLiveCameraService selectedLiveCameraService;
        private readonly ILiveCamerasService liveCamerasService;

        /// <summary>
        ///     Creates a new instance of the <see cref="LiveThumbnailsControlViewModel" /> class.
        /// </summary>
        /// <param name="thumbnailDisplayService">The thumbnail display service.</param>
        /// <param name="selectedLiveCameraService">The selected live camera service.</param>
        /// <param name="liveCamerasService">The live cameras service.</param>
        public LiveThumbnailsControlViewModel(
            IThumbnailDisplayService thumbnailDisplayService,
            ISelectedLiveCameraService selectedLiveCameraService,
            ILiveCamerasService liveCamerasService)
        {
            this.thumbnailDisplayService = thumbnailDisplayService;
            this.selectedLiveCameraService = selectedLiveCameraService;
            this.liveCamerasService = liveCamerasService;
        }

        /// <summary>
        ///     Gets or sets if video should be shown in the thumbnails (true) or not (false).
        /// </summary>
        public bool ShowVideoInThumbnails
        {
            get
            {
                return this.thumbnailDisplayService.ShowVideoInThumbnails;
            }

            set
            {
                this.thumbnailDisplayService.ShowVideoInThumbnails = value;
            }
        }

        /// <summary>
        ///     Gets or sets the selected camera.
        /// </summary>
        public ILiveCameraViewModel SelectedCamera
        {
            get
            {
                // The value comes from the service, which may substitute the first camera when the
                // stored one has been removed.
                return this.selectedLiveCameraService.SelectedCameraViewModel;
            }

            set
            {
                // The service setter raises CameraSelectionChanged, which makes this view model
                // notify all of its properties.
                this.selectedLiveCameraService.SelectedCameraViewModel = value;
                // This also stores the value locally, but the getter always reads it from the
                // service.
                this.Set(value);
            }
        }

        /// <summary>
        ///     Gets a list of cameras.
        /// </summary>
        public ReadOnlyObservableCollection<ILiveCameraViewModel> Cameras => this.liveCamerasService.Cameras;

        /// <summary>
        ///     When this view model is loaded this method will be called.
        /// </summary>
        public override void OnLoaded()
        {
            // The service is a single instance and outlives this view model. The subscription is
            // removed in OnUnloaded so an unloaded view model is not kept alive by the event.
            this.selectedLiveCameraService.CameraSelectionChanged += this.OnCameraSelectionChanged;
            base.OnLoaded();
        }

        /// <summary>
        ///     When this view model is unloaded this method will be called.
        /// </summary>
        public override void OnUnloaded()
        {
            this.selectedLiveCameraService.CameraSelectionChanged -= this.OnCameraSelectionChanged;
            base.OnUnloaded();
        }

        /// <summary>
        /// Raised for every selection change, including one made from the helper buttons rather
        /// than from this control.
        /// </summary>
        private void OnCameraSelectionChanged(object sender, System.EventArgs e)
        {
            // all properties must be notified because the other thumbnail may have a selection changed 
            base.NotifyAllPropertiesChanged();
        }
    }
}
