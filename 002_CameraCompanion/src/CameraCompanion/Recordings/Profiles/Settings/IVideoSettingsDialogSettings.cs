/*
 * Readable, writable user setting storing the video settings dialog's window properties in
 * serializable form.
 */
using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    public interface IVideoSettingsDialogSettings : IUserSetting<WindowPropertiesSerializable>, IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
