using CameraCompanion.Media.Audio;

namespace CameraCompanion.LiveView.Private
{
    /// <summary>
    /// The volume and mute of the live view's audio, kept in the live view's settings.
    /// </summary>
    internal interface ILiveViewVolumeIndicatorViewModel : IVolumeIndicatorControlViewModel
    {
    }
}
