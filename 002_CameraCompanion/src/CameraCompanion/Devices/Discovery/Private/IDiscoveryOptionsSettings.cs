/*
 * A readable setting that holds the discovery options settings value.
 */
using Common.Settings;

namespace CameraCompanion.Devices.Discovery.Private
{
    public interface IDiscoveryOptionsSettings : IReadSetting<DiscoveryOptionsSettings>
    {
    }
}
