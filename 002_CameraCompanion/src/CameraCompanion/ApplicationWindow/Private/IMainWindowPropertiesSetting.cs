using CameraCompanion.Components.ApplicationWindow;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Private
{
    public interface IMainWindowPropertiesSetting : IUserSetting<WindowPropertiesSerializable>, IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
