/*
 * Read-only integer setting: the network shares' default cleanup age.
 */
using Common.Settings;

namespace CameraCompanion.Devices.Storage
{
    public interface ICleanupAgeNetworkShareDefaultSetting : IReadSetting<int>
    {
    }
}
