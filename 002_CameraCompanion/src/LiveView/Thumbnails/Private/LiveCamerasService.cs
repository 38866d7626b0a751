/*
 * Keeps one observable list of live camera view models, built from cameras through the injected
 * provider and shown to callers only as a read-only view. Adding, removing, reordering and
 * starting or stopping streaming are posted to the UI thread with BeginDispatchOnUIThread, so they
 * take effect after the call returns. UpdateCameras instead runs on the caller's thread and
 * changes existing view models in place. Cameras are matched to view models by Id through
 * TryFindCamera.
 */
namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using Telvonex.UI.UIDispatcher;
    using CameraCompanion.LiveView.Private;
    using Cameras;

    /// <summary>
    ///     A service to create and manage a collection of <see cref="ILiveCameraViewModel" />s.
    /// </summary>
    [SingleInstance]
    internal class LiveCamerasService : ILiveCamerasService
    {
        private readonly IDispatcherService dispatcherService;
        private readonly Func<Camera, ILiveCameraViewModel> liveCameraViewModelProvider;
        private readonly ObservableCollection<ILiveCameraViewModel> cameras;
        private readonly ReadOnlyObservableCollection<ILiveCameraViewModel> readOnlyCameras;

        /// <summary>
        ///     Creates a new instance of the <see cref="LiveCamerasService" /> class.
        /// </summary>
        /// <param name="dispatcherService">The dispatcher service.</param>
        /// <param name="liveCameraViewModelProvider">A provider to create a <see cref="ILiveCameraViewModel" /> for a camera.</param>
        public LiveCamerasService(
            IDispatcherService dispatcherService,
            Func<Camera, ILiveCameraViewModel> liveCameraViewModelProvider)
        {
            this.dispatcherService = dispatcherService;
            this.liveCameraViewModelProvider = liveCameraViewModelProvider;
            this.cameras = new ObservableCollection<ILiveCameraViewModel>();
            // The read-only wrapper reads from the inner list and passes on its change events, so
            // bindings to Cameras see every add, remove and insert without a copy.
            this.readOnlyCameras = new ReadOnlyObservableCollection<ILiveCameraViewModel>(this.cameras);
        }

        /// <summary>
        ///     Gets the camera view models that are created based on a list of cameras.
        /// </summary>
        public ReadOnlyObservableCollection<ILiveCameraViewModel> Cameras => this.readOnlyCameras;

        /// <summary>
        ///     Starts streaming for all cameras.
        /// </summary>
        public void StartStreaming()
        {
            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                foreach (ILiveCameraViewModel camera in this.cameras)
                {
                    camera.StartStreaming();
                }
            });
        }

        /// <summary>
        ///     Stops streaming for all cameras.
        /// </summary>
        public void StopStreaming()
        {
            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                foreach (ILiveCameraViewModel camera in this.cameras)
                {
                    camera.StopStreaming();
                }
            });
        }

        /// <summary>
        ///     Adds cameras.
        /// </summary>
        /// <param name="camerasToAdd">The cameras to add.</param>
        public void AddCameras(IEnumerable<Camera> camerasToAdd)
        {
            Parameter.RequiresNotNull(camerasToAdd, nameof(camerasToAdd));

            // The caller's sequence is captured and read only when the UI thread runs this, so a
            // lazy sequence, or a list the caller changes after returning, decides what is added.
            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                foreach (Camera camera in camerasToAdd)
                {
                    // Nothing checks for an existing Id, so adding the same camera twice gives two
                    // view models for it.
                    this.cameras.Add(this.liveCameraViewModelProvider(camera));
                }
            });
        }

        /// <summary>
        ///     Removes cameras.
        /// </summary>
        /// <param name="camerasToRemove">The cameras to remove.</param>
        public void RemoveCameras(IEnumerable<Camera> camerasToRemove)
        {
            Parameter.RequiresNotNull(camerasToRemove, nameof(camerasToRemove));

            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Cameras with no matching view model map to null and are skipped; Remove then
                // drops the matched instance.
                foreach (ILiveCameraViewModel camera in camerasToRemove.Select<Camera, ILiveCameraViewModel>(this.TryFindCamera)
                    .Where(camera => camera != null))
                {
                    this.cameras.Remove(camera);
                }
            });
        }

        /// <summary>
        ///     Updates cameras.
        /// </summary>
        /// <param name="camerasToUpdate">The cameras to update.</param>
        public void UpdateCameras(IEnumerable<Camera> camerasToUpdate)
        {
            Parameter.RequiresNotNull(camerasToUpdate, nameof(camerasToUpdate));

            // This is not dispatched: the Camera setter runs here, building a new video view model
            // that keeps the old one's selection and streaming state.
            foreach (Camera updatedCamera in camerasToUpdate)
            {
                ILiveCameraViewModel cameraToUpdate = this.TryFindCamera(updatedCamera);

                if (cameraToUpdate != null)
                {
                    cameraToUpdate.Camera = updatedCamera;
                }
            }
        }

        /// <summary>
        ///     Reorders the cameras.
        /// </summary>
        /// <param name="reorderedCameras">Reordered cameras.</param>
        public void ReorderCameras(IEnumerable<Camera> reorderedCameras)
        {
            Parameter.RequiresNotNull(reorderedCameras, nameof(reorderedCameras));

            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Moves each camera to its position in the new order. Example: list [A,B,C], order
                // [C,A,B]; at i=0, C differs from A, so C is removed and inserted at 0, giving
                // [C,A,B]; i=1 and i=2 then match. Count and ElementAt read the sequence again on
                // every pass.
                for (int i = 0; i < reorderedCameras.Count(); i++)
                {
                    try
                    {
                        Camera reordered = reorderedCameras.ElementAt(i);
                        // When the new order has more entries than the list, indexing Cameras[i]
                        // throws ArgumentOutOfRangeException, which is caught below so the loop
                        // goes on to the next index.
                        if (reordered.Id != this.Cameras[i].Camera.Id)
                        {
                            ILiveCameraViewModel cameraToReorder = this.TryFindCamera(reordered);
                            // A camera not in the list is left out, and whatever view model sits
                            // at that index stays there.
                            if (cameraToReorder != null)
                            {
                                this.cameras.Remove(cameraToReorder);
                                this.cameras.Insert(i, cameraToReorder);
                            }
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // One warning is logged for each index that fails.
                        Log.Warn(
                            "Failed to reorder camera list after add camera or delete camera from the"
                                + "current site. Possible due to earlier synchronization failure with SolmeBex.");
                    }
                }
            });
        }

        private ILiveCameraViewModel TryFindCamera(Camera camera)
        {
            // Returns the first view model whose camera has the same Id, or null when none does.
            return this.cameras.FirstOrDefault(viewModel => viewModel.Camera.Id == camera.Id);
        }
    }
}
