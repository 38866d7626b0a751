using CameraCompanion.Components.ApplicationWindow;
using Common.Settings;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    public interface IVideoSettingsDialogSettings : IUserSetting<WindowPropertiesSerializable>, IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
