namespace CameraCompanion.Components.LiveView
{
    using Telvonex.Core.DependencyInjection;
    using Media.Audio;

    /// <summary>
    /// ViewModel for the volume indicator control on the Live View page
    /// </summary>
    [SingleInstance]
    public class LiveViewVolumeIndicatorViewModel : VolumeIndicatorControlViewModel, ILiveViewVolumeIndicatorViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LiveViewVolumeIndicatorViewModel"/> class.
        /// </summary>
        /// <param name="volumeSetting">The Live View Volume setting.</param>
        /// <param name="muteSetting">The Live View Mute setting.</param>
        public LiveViewVolumeIndicatorViewModel(ILiveViewVolumeSetting volumeSetting, ILiveViewMuteSetting muteSetting) :
            base(volumeSetting, muteSetting)
        {
        }
    }
}
