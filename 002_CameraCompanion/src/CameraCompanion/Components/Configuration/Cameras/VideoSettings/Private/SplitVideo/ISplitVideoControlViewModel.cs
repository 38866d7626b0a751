using System.ComponentModel;
using Telvonex.UI.Mvvm;
using Services.Components.StreamingSessions;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
    /// <summary>
    /// The model for the split video control.
    /// </summary>
    internal interface ISplitVideoControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the view model for the high camera.
        /// </summary>
        ISplitCameraControlViewModel HighProfileCameraViewModel { get; }

        /// <summary>
        /// Gets the view model for the low camera.
        /// </summary>
        ISplitCameraControlViewModel LowProfileCameraViewModel { get; }

        /// <summary>
        /// Gets the high video id for this camera.
        /// </summary>
        /// <returns>The video id.</returns>
        VideoId GetHighVideoId();

        /// <summary>
        /// Gets the low video id for this camera.
        /// </summary>
        /// <returns>The video id.</returns>
        VideoId GetLowVideoId();
    }
}
