/*
 * Per-user setting, readable and writable, holding the main window's serializable properties.
 */
using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Private
{
    public interface IMainWindowPropertiesSetting : IUserSetting<WindowPropertiesSerializable>, IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
