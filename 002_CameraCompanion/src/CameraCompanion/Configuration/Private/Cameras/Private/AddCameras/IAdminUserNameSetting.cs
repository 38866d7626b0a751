/*
 * A readable string setting that adds no members of its own.
 */
using Common.Settings;

namespace CameraCompanion.Configuration.Private.Cameras.Private.AddCameras
{
    public interface IAdminUserNameSetting : IReadSetting<string>
    {
    }
}
