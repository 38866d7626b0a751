using CameraCompanion.Components.ApplicationWindow;
using Common.Settings;

namespace CameraCompanion.Recordings.Investigation.Private
{
    public interface IFrameByFrameDialogSettings : IUserSetting<WindowPropertiesSerializable>, IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
