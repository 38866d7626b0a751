using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen.Private;

namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    /// <summary>
    /// A cell of the full screen split: the camera chosen for it and its video.
    /// </summary>
    internal interface ISplitItemControlViewModel : IViewModelBase
    {
        Camera Camera { get; }

        ISelectableCameraViewModel SelectedCamera { get; }

        bool IsStretchingVideo { get; set; }

        void StartStreaming();
    }
}
