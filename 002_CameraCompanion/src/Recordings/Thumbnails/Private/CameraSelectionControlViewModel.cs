/*
 * Keeps an observable list of per-camera playback item view models, and the selected item, in step
 * with the playback service. Add, remove and reorder requests are queued to the UI thread through
 * the dispatcher, and each reselects the first item when the selection is lost. UpdateCameras runs
 * on the calling thread and pushes the full camera list to the service. Selection flows both ways:
 * setting SelectedCamera tells the service, and while loaded the view model listens for the
 * service's SelectedCameraChanged and maps the service's camera back to an item by Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Recordings.Playback;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using Telvonex.UI.Mvvm;
using Telvonex.Core.Logging;

namespace CameraCompanion.Recordings.Thumbnails.Private
{
	internal class CameraSelectionControlViewModel : ViewModelBase, ICameraSelectionControlViewModel
	{
		private readonly IPlaybackService playbackService;
		/// <summary>
		/// Factory that builds one item view model per camera; AddCameras calls it once for each
		/// camera added.
		/// </summary>
		private readonly Func<Camera, IItemPlaybackControlViewModel> itemPlaybackProvider;
		private readonly IDispatcherService dispatcherService;
		private readonly IThumbnailDisplayService thumbnailDisplayService;

        public CameraSelectionControlViewModel(IPlaybackService playbackService, Func<Camera, IItemPlaybackControlViewModel> itemPlaybackProvider, IDispatcherService dispatcherService, IThumbnailDisplayService thumbnailDisplayService)
        {
            Parameter.RequiresNotNull(playbackService);
            Parameter.RequiresNotNull(itemPlaybackProvider);
            Parameter.RequiresNotNull(dispatcherService);

            this.playbackService = playbackService;
            this.itemPlaybackProvider = itemPlaybackProvider;
            this.dispatcherService = dispatcherService;
            this.thumbnailDisplayService = thumbnailDisplayService;

            // Created once and never replaced; all later changes are made in place, so bound views
            // see the Add, Remove and Insert notifications.
            Cameras = new ObservableCollection<IItemPlaybackControlViewModel>();
        }

        /// <summary>
        /// Stored in the thumbnail display service rather than here, so the value lives with that
        /// service.
        /// </summary>
        public virtual bool ShowVideoInThumbnails
        {
            get { return thumbnailDisplayService.ShowVideoInThumbnails; }
            set { thumbnailDisplayService.ShowVideoInThumbnails = value; }
        }

        public ObservableCollection<IItemPlaybackControlViewModel> Cameras { get; private set; }

        public IItemPlaybackControlViewModel SelectedCamera
        {
            get { return Get<IItemPlaybackControlViewModel>(); }
            set
            {
                // Only a real change is stored and forwarded, so assigning the current value again
                // neither logs nor calls the service.
                if (value != SelectedCamera)
                {
                    Set(value);

                    if (value == null)
                    {
                        Log.Info("Selected camera: null");
                        // A null selection is forwarded as a null camera, for example after the
                        // last camera is removed.
                        playbackService.SetSelectedCamera(null, null);
                        return;
                    }

                    Log.Info("Selected camera: {0}", value.Camera);
                    playbackService.SetSelectedCamera(value.Camera, null);
                }
            }
        }

        public string SelectedCameraName
        {
            get
            {
                if (SelectedCamera == null)
                {
                    return String.Empty;
                }

                return SelectedCamera.CameraName;
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Subscribed while loaded and removed in OnUnloaded, so service selection changes are
            // ignored while the view is unloaded.
            playbackService.SelectedCameraChanged += PlaybackServiceSelectedCameraChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            playbackService.SelectedCameraChanged -= PlaybackServiceSelectedCameraChanged;
        }

        public void AddCameras(IEnumerable<Camera> camerasToAdd)
        {
            Parameter.RequiresNotNull(camerasToAdd);

            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                foreach (Camera camera in camerasToAdd)
                {
                    Cameras.Add(itemPlaybackProvider(camera));
                }
                // Only an empty selection is filled, and it is filled with the first item in the
                // list; an existing selection is kept.
                if (SelectedCamera == null)
                {
                    SelectedCamera = Cameras.FirstOrDefault();
                }
            });
        }

        public void RemoveCameras(IEnumerable<Camera> camerasToRemove)
        {
            Parameter.RequiresNotNull(camerasToRemove);

            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Cameras not in the list map to null through FindCamera and are skipped. If
                // nothing was selected, a null match assigns null again, which the setter ignores.
                foreach (IItemPlaybackControlViewModel removedCamera in camerasToRemove.Select(FindCamera))
                {
                    if (SelectedCamera == removedCamera)
                    {
                        SelectedCamera = null;
                    }
                    if (removedCamera != null)
                    {
                        Cameras.Remove(removedCamera);
                    }
                }
                // After removal, an empty list leaves no selection. Otherwise a lost selection
                // moves to the first remaining item: removing the selected B from [A, B, C]
                // selects A.
                if (!Cameras.Any())
                {
                    SelectedCamera = null;
                    return;
                }
                if (SelectedCamera == null)
                {
                    SelectedCamera = Cameras.First();
                }
            });
        }

        public void UpdateCameras(IEnumerable<Camera> camerasToUpdate)
        {
            Parameter.RequiresNotNull(camerasToUpdate);

            foreach (Camera cameraToUpdate in camerasToUpdate)
            {
                // Cameras with no matching item are ignored; the service then gets the cameras of
                // all items, including the replacements just applied.
                IItemPlaybackControlViewModel viewModelToUpdate = FindCamera(cameraToUpdate);
                if (viewModelToUpdate == null)
                {
                    continue;
                }
                viewModelToUpdate.UpdateCamera(cameraToUpdate);
            }
            playbackService.UpdateCameras(Cameras.Select(viewModel => viewModel.Camera).ToList());
        }

        public void ReorderCameras(IEnumerable<Camera> reorderedCameras)
        {
            Parameter.RequiresNotNull(reorderedCameras);

            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Reordering runs only when both lists have the same count; otherwise it logs and
                // leaves the order as it is.
                int receivedCamerasCount = reorderedCameras.Count();
                if (receivedCamerasCount != Cameras.Count)
                {
                    Log.Info("Reordered cameras and cameras in viewmodel have different count. Reordered cameras: {0}, viewmodel cameras: {1}", receivedCamerasCount, Cameras.Count);
                    return;
                }

                // Walks the positions in order and moves the item whose Id belongs at position i
                // to that position. For [A, B, C] reordered to [C, A, B], C moves to index 0, and
                // positions 1 and 2 then already match.
                for (int i = 0; i < receivedCamerasCount; i++)
                {
                    Camera receivedCamera = reorderedCameras.ElementAt(i);
                    if (receivedCamera.Id != Cameras[i].Camera.Id)
                    {
                        IItemPlaybackControlViewModel itemToReorder = FindCamera(receivedCamera);
                        if (itemToReorder == null)
                        {
                            continue;
                        }
                        Cameras.Remove(itemToReorder);
                        Cameras.Insert(i, itemToReorder);
                    }
                }
            });
        }

        private IItemPlaybackControlViewModel FindCamera(Camera camera)
        {
            // Matches by camera Id, not by reference, so an updated Camera object still finds its
            // item; returns null when none matches.
            return Cameras.FirstOrDefault(viewModel => viewModel.Camera.Id == camera.Id);
        }

        private void PlaybackServiceSelectedCameraChanged(object sender, EventArgs e)
        {
            if (playbackService.SelectedCamera == null)
            {
                SelectedCamera = null;
            }
            else
            {
                // Maps the service's camera to the item with the same Id, or to null if the list
                // has none. The setter then calls back into the service only if that item differs
                // from the current selection.
                SelectedCamera = Cameras.FirstOrDefault(camera => camera.Camera.Id == playbackService.SelectedCamera.Id);
            }
        }
    }
}
