using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    /// <summary>
    /// A camera of the full screen sequence and its video.
    /// </summary>
    internal interface ISequenceItemControlViewModel : IViewModelBase
    {
        CameraId CameraId { get; }

        bool IsStretchingVideo { get; set; }

        bool IsContextMenuOpen { get; set; }

        void StartStreaming();
    }
}
