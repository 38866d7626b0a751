using System.Collections.Generic;
using System.Collections.ObjectModel;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Thumbnails
{
    /// <summary>
    /// The live view's camera list: a view model for each camera of the current site, kept in the site's order.
    /// </summary>
    internal interface ILiveCamerasService
    {
        ReadOnlyObservableCollection<ILiveCameraViewModel> Cameras { get; }

        void StartStreaming();

        void StopStreaming();

        void AddCameras(IEnumerable<Camera> camerasToAdd);

        void RemoveCameras(IEnumerable<Camera> camerasToRemove);

        void UpdateCameras(IEnumerable<Camera> camerasToUpdate);

        void ReorderCameras(IEnumerable<Camera> reorderedCameras);
    }
}
