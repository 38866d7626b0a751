/*
 * A readable integer setting for the default cleanup maximum age.
 */
using Common.Settings;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    public interface ICleanupMaxAgeDefaultValueSetting : IReadSetting<int>
    {
    }
}
