/*
 * Application setting holding an integer light level for live view.
 */
using Common.Settings;

namespace CameraCompanion.LiveView.Light.Private
{
    public interface ILightLevelSetting : IApplicationSetting<int>
    {
    }
}
