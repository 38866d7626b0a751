/*
 * Readable, writable user setting: the recordings camera selection control's height.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.Thumbnails
{
    public interface ICameraSelectionControlHeightRecordingsSetting : IUserSetting<double>, IReadWriteSetting<double>
    {
    }
}
