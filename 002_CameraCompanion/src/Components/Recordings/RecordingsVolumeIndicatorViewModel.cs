/*
 * Gives recordings playback its own volume indicator by passing the recordings-specific volume and
 * mute settings to the shared volume indicator base; it adds no behavior of its own.
 */
using CameraCompanion.Components.Media.Audio;
using Core.Components.Settings;
using Services.Components.Playback;

namespace CameraCompanion.Components.Recordings
{
    public class RecordingsVolumeIndicatorViewModel : VolumeIndicatorControlViewModel, IRecordingsVolumeIndicatorViewModel
    {
        public RecordingsVolumeIndicatorViewModel(IPlaybackService playbackService, IRecordingsVolumeSetting volumeSetting, IRecordingsMuteSetting muteSetting)
            : base(playbackService, volumeSetting, muteSetting)
        {
        }
    }
}
