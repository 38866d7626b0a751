namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;
    using System.Linq;
    using Telvonex.Core.DependencyInjection;
    using CameraCompanion.LiveView.Private;
    using Cameras;

    /// <summary>
    ///     A service to determine the selected camera, and acts as a link between the helper buttons and thumbnails.
    /// </summary>
    [SingleInstance]
    internal class SelectedLiveCameraService : ISelectedLiveCameraService
    {
        private readonly ILiveCamerasService liveCamerasService;
        private ILiveCameraViewModel selectedCameraViewModel;

        /// <summary>
        ///     Creates a new instance of the <see cref="SelectedLiveCameraService" /> class.
        /// </summary>
        /// <param name="liveCamerasService">The live cameras service.</param>
        public SelectedLiveCameraService(ILiveCamerasService liveCamerasService)
        {
            this.liveCamerasService = liveCamerasService;
        }

        /// <summary>
        ///     Triggered when a new camera is selected.
        /// </summary>
        public event EventHandler<EventArgs> CameraSelectionChanged;

        /// <summary>
        ///     Gets the selected live camera.
        /// </summary>
        public Camera SelectedCamera => this.SelectedCameraViewModel?.Camera;

        /// <summary>
        ///     Gets the view model for the selected live camera.
        /// </summary>
        public ILiveCameraViewModel SelectedCameraViewModel
        {
            get
            {
                // Reading the value may change it: when the stored view model is no longer in the
                // collection, the first camera is used instead, or null when the collection is
                // empty.
                return this.GetSelectedCamera();
            }

            set
            {
                this.selectedCameraViewModel = value;
                // Raised on every set, even when the same view model is assigned again.
                this.OnSelectionChanged();
            }
        }

        /// <summary>
        ///     Selects the next camera and updates the display.
        /// </summary>
        public void SelectNextCamera()
        {
            if (!this.liveCamerasService.Cameras.Any())
            {
                return;
            }

            // With nothing selected, next starts at the first camera and previous starts at the
            // last.
            if (this.SelectedCamera == null)
            {
                this.SelectedCameraViewModel = this.liveCamerasService.Cameras.First();
                return;
            }

            // The index wraps around: with 4 cameras and index 3 selected, (3 + 1) % 4 = 0 gives
            // the first camera.
            int index =
                ((this.liveCamerasService.Cameras.Select(camera => camera.Camera).IndexOf(
                              camera => camera.Id == this.SelectedCamera.Id) + 1) %
                 this.liveCamerasService.Cameras.Count);

            this.SelectedCameraViewModel = this.liveCamerasService.Cameras[index];
        }

        /// <summary>
        ///     Selects the previous camera and updates the display.
        /// </summary>
        public void SelectPreviousCamera()
        {
            if (!this.liveCamerasService.Cameras.Any())
            {
                return;
            }

            if (this.SelectedCamera == null)
            {
                this.SelectedCameraViewModel = this.liveCamerasService.Cameras.Last();
                return;
            }

            // Count is added before the modulo so the index stays non-negative: at index 0 of 4,
            // (0 - 1 + 4) % 4 = 3 gives the last camera.
            int index =
                (this.liveCamerasService.Cameras.Select(camera => camera.Camera).IndexOf(
                         camera => camera.Id == this.SelectedCamera.Id) - 1 + this.liveCamerasService.Cameras.Count)
                % this.liveCamerasService.Cameras.Count;
            this.SelectedCameraViewModel = this.liveCamerasService.Cameras[index];
        }

        private ILiveCameraViewModel GetSelectedCamera()
        {
            if (this.liveCamerasService.Cameras.Contains(this.selectedCameraViewModel))
            {
                return this.selectedCameraViewModel;
            }

            // This fallback does not raise CameraSelectionChanged, so subscribers see the change
            // only when they next read the property.
            this.selectedCameraViewModel = this.liveCamerasService.Cameras.FirstOrDefault();
            return this.selectedCameraViewModel;
        }

        private void OnSelectionChanged()
        {
            this.CameraSelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
