/*
 * Readable, writable user setting: whether playback prefers higher-quality video.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.Playback
{
    public interface IPreferHigherQualityVideoSetting : IUserSetting<bool>, IReadWriteSetting<bool>
    {
    }
}
