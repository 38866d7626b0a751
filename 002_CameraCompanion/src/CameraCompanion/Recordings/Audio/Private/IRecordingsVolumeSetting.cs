/*
 * Readable, writable user setting: the recordings' playback volume as an integer.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.Audio.Private
{
    public interface IRecordingsVolumeSetting : IUserSetting<int>, IReadWriteSetting<int>
    {
    }
}
