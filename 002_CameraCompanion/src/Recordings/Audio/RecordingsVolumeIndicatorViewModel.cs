/*
 * Hands the recordings volume and mute settings, together with the playback service, unchanged to
 * the shared VolumeIndicatorControlViewModel base constructor, and adds no members of its own.
 */
using Telvonex.UI.Mvvm;
using CameraCompanion.Media.Audio;
using CameraCompanion.Recordings.Audio.Private;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Private;
using Common;

namespace CameraCompanion.Recordings.Audio
{
    internal class RecordingsVolumeIndicatorViewModel : VolumeIndicatorControlViewModel, IRecordingsVolumeIndicatorViewModel
    {
        public RecordingsVolumeIndicatorViewModel(
            IPlaybackService playbackService,
            IRecordingsVolumeSetting volumeSetting,
            IRecordingsMuteSetting muteSetting)
            : base(playbackService, volumeSetting, muteSetting)
        {
        }
    }
}
