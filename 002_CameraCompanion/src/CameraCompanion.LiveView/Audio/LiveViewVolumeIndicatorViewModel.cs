/*
 * Makes the shared volume indicator control view model work on the live view's own volume and mute
 * settings. All behavior comes from the base class, and the class is marked for single-instance
 * registration.
 */
using Telvonex.Core.DependencyInjection;
using CameraCompanion.LiveView.Audio.Private;
using CameraCompanion.LiveView.Private;
using CameraCompanion.Media.Audio;

namespace CameraCompanion.LiveView.Audio
{
    [SingleInstance]
    internal class LiveViewVolumeIndicatorViewModel : VolumeIndicatorControlViewModel, ILiveViewVolumeIndicatorViewModel
    {
        public LiveViewVolumeIndicatorViewModel(ILiveViewVolumeSetting volumeSetting, ILiveViewMuteSetting muteSetting)
            : base(volumeSetting, muteSetting)
        {
        }
    }
}
