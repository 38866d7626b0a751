/*
 * Thumbnail camera picker contract: a playback item for each camera, the selected item and its
 * name, a show-video toggle, and add, remove, update and reorder calls that keep the list in step
 * with a set of cameras.
 */
namespace CameraCompanion.Recordings.Thumbnails
{
    using CameraCompanion.Recordings.Thumbnails.Private;
    using Cameras;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    internal interface ICameraSelectionControlViewModel
    {
        bool ShowVideoInThumbnails { get; set; }

        string SelectedCameraName { get; }

        ObservableCollection<IItemPlaybackControlViewModel> Cameras { get; }

        IItemPlaybackControlViewModel SelectedCamera { get; set; }

        void AddCameras(IEnumerable<Camera> camerasToAdd);

        void RemoveCameras(IEnumerable<Camera> camerasToRemove);

        void UpdateCameras(IEnumerable<Camera> camerasToUpdate);

        void ReorderCameras(IEnumerable<Camera> reorderedCameras);
    }
}
