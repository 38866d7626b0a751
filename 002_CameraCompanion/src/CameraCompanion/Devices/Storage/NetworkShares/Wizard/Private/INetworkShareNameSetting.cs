/*
 * Read-only string setting holding the network share's name.
 */
using Common.Settings;

namespace CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private
{
    public interface INetworkShareNameSetting : IReadSetting<string>
    {
    }
}
