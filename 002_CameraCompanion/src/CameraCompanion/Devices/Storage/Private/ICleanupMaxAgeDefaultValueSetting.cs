/*
 * Read-only integer setting holding the default maximum cleanup age.
 */
using Common.Settings;

namespace CameraCompanion.Devices.Storage.Private
{
    public interface ICleanupMaxAgeDefaultValueSetting : IReadSetting<int>
    {
    }
}
