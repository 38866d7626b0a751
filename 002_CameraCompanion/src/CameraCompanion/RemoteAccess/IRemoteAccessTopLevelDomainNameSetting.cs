/*
 * Read-only string setting: the remote access top-level domain name.
 */
using Common.Settings;

namespace CameraCompanion.RemoteAccess
{
    public interface IRemoteAccessTopLevelDomainNameSetting : IReadSetting<string>
    {
    }
}
