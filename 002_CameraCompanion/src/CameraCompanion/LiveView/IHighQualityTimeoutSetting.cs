/*
 * Application setting holding the live view's high-quality timeout in serializable form.
 */
using Common.Settings;

namespace CameraCompanion.LiveView
{
    public interface IHighQualityTimeoutSetting : IApplicationSetting<HighQualityTimeoutSerializable>
    {
    }
}
