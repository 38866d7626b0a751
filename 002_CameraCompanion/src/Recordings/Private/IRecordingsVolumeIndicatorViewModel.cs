using CameraCompanion.Media.Audio;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// The volume and mute of the recordings' audio, kept in the recordings' settings; muted while the playback runs at
    /// another speed than the normal one.
    /// </summary>
    internal interface IRecordingsVolumeIndicatorViewModel : IVolumeIndicatorControlViewModel
    {
    }
}
