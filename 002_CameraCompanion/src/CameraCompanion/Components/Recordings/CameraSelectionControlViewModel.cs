/*
 * Mirrors a list of cameras as per-camera playback view models and keeps the selected one in sync
 * with the playback service in both directions. Callers pass raw cameras to AddCameras,
 * RemoveCameras, UpdateCameras and ReorderCameras. Each view model is found again by camera Id.
 * Adding, removing and reordering are queued to the UI thread, while UpdateCameras runs on the
 * calling thread. Setting SelectedCamera pushes the camera to the service, and the service's
 * SelectedCameraChanged event, hooked only between OnLoaded and OnUnloaded, pulls the matching
 * view model back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Components.Recordings;
using Services.Components.Cameras;
using Services.Components.LiveView;
using Services.Components.Playback;
using Services.Components.Recordings;

namespace CameraCompanion.Components.Recordings
{
    public class CameraSelectionControlViewModel : ViewModelBase, ICameraSelectionControlViewModel
    {
        private readonly IPlaybackService playbackService;
        /// <summary>
        /// Called once per camera in AddCameras; each call's result is the entry stored in Cameras
        /// for that camera.
        /// </summary>
        private readonly Func<Camera, IItemPlaybackControlViewModel> itemPlaybackProvider;
        private readonly IDispatcherService dispatcherService;
        private readonly IThumbnailDisplayService thumbnailDisplayService;
        
        public CameraSelectionControlViewModel(IPlaybackService playbackService, Func<Camera, IItemPlaybackControlViewModel> itemPlaybackProvider, IDispatcherService dispatcherService, IThumbnailDisplayService thumbnailDisplayService)
        {
            Parameter.RequiresNotNull(playbackService, "playbackService");
            Parameter.RequiresNotNull(itemPlaybackProvider, "itemPlaybackProvider");
            Parameter.RequiresNotNull(dispatcherService, "dispatcherService");
            this.playbackService = playbackService;
            this.itemPlaybackProvider = itemPlaybackProvider;
            this.dispatcherService = dispatcherService;
            this.thumbnailDisplayService = thumbnailDisplayService;
            this.Cameras = new ObservableCollection<IItemPlaybackControlViewModel>();
        }

        /// <summary>
        /// Reads and writes the shared thumbnail service directly, so this view model holds no copy
        /// of the flag.
        /// </summary>
        public virtual bool ShowVideoInThumbnails
        {
            get { return this.thumbnailDisplayService.ShowVideoInThumbnails; }
            set { this.thumbnailDisplayService.ShowVideoInThumbnails = value; }
        }

        /// <summary>
        /// Created empty in the constructor and never replaced, so bindings to it stay valid;
        /// entries are added, removed and moved in place.
        /// </summary>
        public ObservableCollection<IItemPlaybackControlViewModel> Cameras { get; private set; }

        public IItemPlaybackControlViewModel SelectedCamera
        {
            get { return this.Get<IItemPlaybackControlViewModel>("SelectedCamera"); }
            set
            {
                // The view-model references are compared, and this guard stops a loop: when the
                // service echoes a selection back through PlaybackServiceSelectedCameraChanged,
                // the lookup yields the same instance and the service is not called a second time.
                if (value != this.SelectedCamera)
                {
                    this.Set(value, "SelectedCamera");

                    if (value == null)
                    {
                        Log.Info("Selected camera: null");
                        this.playbackService.SetSelectedCamera(null);
                    }
                    else
                    {
                        Log.Info("Selected camera: {0}", value.Camera);
                        this.playbackService.SetSelectedCamera(value.Camera);
                    }
                }
            }
        }

        public override void OnLoaded()
        {
            base. OnLoaded();

            // Paired with the unsubscribe in OnUnloaded, so the service keeps no reference to this
            // view model after it is unloaded.
            this.playbackService.SelectedCameraChanged += this.PlaybackServiceSelectedCameraChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            this.playbackService.SelectedCameraChanged -= this.PlaybackServiceSelectedCameraChanged;
        }

        public void AddCameras(System.Collections.Generic.IEnumerable<Camera> camerasToAdd)
        {
            Parameter.RequiresNotNull(camerasToAdd, "camerasToAdd");

            // BeginDispatchOnUIThread queues the work, so the enumerable is read later on the UI
            // thread; the caller's sequence must still hold the same cameras at that point.
            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                foreach (var camera in camerasToAdd)
                {
                    // Cameras are not checked against existing Ids here, so each camera passed in
                    // gets a new view model from the factory.
                    this.Cameras.Add(this.itemPlaybackProvider(camera));
                }

                // Only fills an empty selection. The first entry in the whole list is chosen,
                // which may be an earlier camera rather than one just added. On an empty list
                // FirstOrDefault gives null, and the setter guard makes that a no-op.
                if (this.SelectedCamera == null)
                {
                    this.SelectedCamera = this.Cameras.FirstOrDefault();
                }
            }
            );
        }

        public void RemoveCameras(System.Collections.Generic.IEnumerable<Camera> camerasToRemove)
        {
            Parameter.RequiresNotNull(camerasToRemove, "camerasToRemove");

            this.dispatcherService.BeginDispatchOnUIThread(() =>
                                                                {
                                                                    // Each camera is mapped to its existing view model
                                                                    // by Id, and a camera not in the list maps to null.
                                                                    foreach (var camera in camerasToRemove.Select(this.FindCamera))
                                                                    {
                                                                        // The selection is cleared before its view model is
                                                                        // removed, so the service never keeps a camera that
                                                                        // has left the list.
                                                                        if (this.SelectedCamera == camera)
                                                                        {
                                                                            this.SelectedCamera = null;
                                                                        }

                                                                        if (camera != null)
                                                                        {
                                                                            this.Cameras.Remove(camera);
                                                                        }
                                                                    }

                                                                    // Example: with A, B, C shown and B selected,
                                                                    // removing B clears the selection in the loop, and
                                                                    // this step then selects A. Removing all three
                                                                    // leaves the selection null.
                                                                    if (!this.Cameras.Any())
                                                                    {
                                                                        this.SelectedCamera = null;
                                                                    }
                                                                    else if (this.SelectedCamera == null)
                                                                    {
                                                                        this.SelectedCamera = this.Cameras.First();
                                                                    }
                                                                }
                                                            );
        }

        public void UpdateCameras(System.Collections.Generic.IEnumerable<Camera> camerasToUpdate)
        {
            Parameter.RequiresNotNull(camerasToUpdate, "camerasToUpdate");

            // Not dispatched, so the lookup and UpdateCamera run on the caller's thread. Ids with
            // no view model are skipped.
            foreach (var camerastoUpdate in camerasToUpdate)
            {
                var camera = this.FindCamera(camerastoUpdate);
                if (camera != null)
                {
                    camera.UpdateCamera(camerastoUpdate);
                }
            }
        }

        public void ReorderCameras(System.Collections.Generic.IEnumerable<Camera> reorderedCameras)
        {
            Parameter.RequiresNotNull(reorderedCameras, "reorderedCameras");

            this.dispatcherService.BeginDispatchOnUIThread(() =>
                                                                {
                                                                    // Reordering applies only when both lists have the
                                                                    // same length. Otherwise it logs the two counts and
                                                                    // leaves the order unchanged.
                                                                    if (reorderedCameras.Count() != this.Cameras.Count)
                                                                    {
                                                                        Log.Info("Reordered cameras and cameras in viewmodel have different count. Reordered cameras: {0}, viewmodel cameras: {1}", reorderedCameras.Count(), this.Cameras.Count);
                                                                        return;
                                                                    }
                            
                                                                    // Positions are fixed from the front. Example:
                                                                    // current A, B, C and new order C, A, B: at index 0,
                                                                    // C differs from A, so C is removed and inserted at
                                                                    // 0, giving C, A, B; indexes 1 and 2 then already
                                                                    // match.
                                                                    for (int idx = 0; idx < reorderedCameras.Count(); idx++)
                                                                    {
                                                                        var camera = reorderedCameras.ElementAt(idx);
                                                                        if (camera.Id != this.Cameras[idx].Camera.Id)
                                                                        {
                                                                            var existingCamera = this.FindCamera(camera);
                                                                            // A reordered camera whose Id is not in the list
                                                                            // leaves that slot as it is.
                                                                            if (existingCamera != null)
                                                                            {                                                       
                                                                                this.Cameras.Remove(existingCamera);
                                                                                this.Cameras.Insert(idx, existingCamera);
                                                                            }
                                                                        }
                                                                    }

                                                                }
                                                            );
        }

        private IItemPlaybackControlViewModel FindCamera(Camera camera)
        {
            // Matches on Camera.Id only and returns the first hit, or null when none match.
            return this.Cameras.FirstOrDefault(viewModel => viewModel.Camera.Id == camera.Id);
        }

        /// <summary>
        /// Reflects the service's selection into SelectedCamera. If the service's camera has no
        /// view model here, the selection becomes null, and the setter then passes null back to the
        /// service when the previous selection was non-null.
        /// </summary>
        private void PlaybackServiceSelectedCameraChanged(object sender, EventArgs e)
        {
            if (this.playbackService.SelectedCamera == null)
            {
                this.SelectedCamera = null;
            }
            else
            {
                this.SelectedCamera = this.Cameras.FirstOrDefault(camera => camera.Camera.Id == this.playbackService.SelectedCamera.Id);
            }
        }
    }
}
