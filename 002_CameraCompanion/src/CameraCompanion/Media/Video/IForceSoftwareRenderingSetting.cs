/*
 * Boolean application setting: whether video rendering is forced to software.
 */
using Common.Settings;

namespace CameraCompanion.Media.Video
{
    public interface IForceSoftwareRenderingSetting : IApplicationSetting<bool>
    {
    }
}
