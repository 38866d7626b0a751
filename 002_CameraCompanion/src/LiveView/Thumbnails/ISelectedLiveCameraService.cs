using System;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Thumbnails
{
    /// <summary>
    /// The camera selected in the live view, stepped to the next or previous camera of the list.
    /// </summary>
    internal interface ISelectedLiveCameraService
    {
        event EventHandler<EventArgs> CameraSelectionChanged;

        Camera SelectedCamera { get; }

        ILiveCameraViewModel SelectedCameraViewModel { get; set; }

        void SelectNextCamera();

        void SelectPreviousCamera();
    }
}
