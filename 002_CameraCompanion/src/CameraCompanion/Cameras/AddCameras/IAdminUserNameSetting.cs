/*
 * Read-only string setting that holds the camera administrator user name.
 */
using Common.Settings;

namespace CameraCompanion.Cameras.AddCameras
{
    public interface IAdminUserNameSetting : IReadSetting<string>
    {
    }
}
