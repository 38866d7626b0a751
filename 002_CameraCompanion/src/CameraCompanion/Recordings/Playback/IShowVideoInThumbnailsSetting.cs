/*
 * Readable, writable user setting: whether thumbnails show video.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.Playback
{
    public interface IShowVideoInThumbnailsSetting : IUserSetting<bool>, IReadWriteSetting<bool>
    {
    }
}
