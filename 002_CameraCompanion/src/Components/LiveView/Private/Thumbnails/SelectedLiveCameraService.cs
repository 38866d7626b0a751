/*
 * Tracks which live camera is selected, stepping forward and back through the live cameras list
 * with wraparound and raising CameraSelectionChanged on each assignment. Reading the selection
 * checks the stored view model against the current list and falls back to the first camera if it
 * is no longer there, so a camera that has left the list is not returned.
 */
namespace CameraCompanion.Components.LiveView.Private.Thumbnails
{
	using System;
	using System.Linq;

	using Services.Components.Cameras;

	[Telvonex.Core.DependencyInjection.SingleInstance]
	class SelectedLiveCameraService : ISelectedLiveCameraService
	{
		readonly ILiveCamerasService liveCamerasService;
		ILiveCameraViewModel selectedCameraViewModel;

		public SelectedLiveCameraService(ILiveCamerasService liveCamerasService)
		{
			this.liveCamerasService = liveCamerasService;
		}

		public event EventHandler<EventArgs> CameraSelectionChanged;

		public Camera SelectedCamera
		{
			get { return this.SelectedCameraViewModel?.Camera; }
		}

		public ILiveCameraViewModel SelectedCameraViewModel
		{
			get { return this.GetSelectedCamera(); }
			set
			{
				this.selectedCameraViewModel = value;
				this.OnSelectionChanged();
			}
		}

		public void SelectNextCamera()
		{
			if (!this.liveCamerasService.Cameras.Any())
			{
				return;
			}

			if (this.SelectedCamera == null)
			{
				this.SelectedCameraViewModel = this.liveCamerasService.Cameras.First();
				return;
			}

			var selectedIndex = this.liveCamerasService.Cameras.Select(camera => camera.Camera).IndexOf(camera => camera.Id == this.SelectedCamera.Id);
			// Wraps past the end: with 3 cameras and index 2 selected, (2 + 1) % 3 gives 0.
			var nextIndex = (selectedIndex + 1) % this.liveCamerasService.Cameras.Count;
			this.SelectedCameraViewModel = this.liveCamerasService.Cameras[nextIndex];
		}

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

			var selectedIndex = this.liveCamerasService.Cameras.Select(camera => camera.Camera).IndexOf(camera => camera.Id == this.SelectedCamera.Id);
			// Adds Count before the modulo so index 0 maps to the last camera: with 3 cameras, (0
			// - 1 + 3) % 3 gives 2.
			var nextIndex = ((selectedIndex - 1) + this.liveCamerasService.Cameras.Count) % this.liveCamerasService.Cameras.Count;
			this.SelectedCameraViewModel = this.liveCamerasService.Cameras[nextIndex];
		}

		ILiveCameraViewModel GetSelectedCamera()
		{
			if (this.liveCamerasService.Cameras.Contains(this.selectedCameraViewModel))
			{
				return this.selectedCameraViewModel;
			}

			// The fallback is written back to the field without raising CameraSelectionChanged,
			// and with an empty list it becomes null.
			this.selectedCameraViewModel = this.liveCamerasService.Cameras.FirstOrDefault();
			return this.selectedCameraViewModel;
		}

		void OnSelectionChanged() => this.CameraSelectionChanged?.Invoke(this, EventArgs.Empty);
	}
}
