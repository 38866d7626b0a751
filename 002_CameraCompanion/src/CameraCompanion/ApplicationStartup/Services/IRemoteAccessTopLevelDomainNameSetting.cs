/*
 * Read-only string setting holding the top-level domain name for remote access.
 */
using Common.Settings;

namespace CameraCompanion.ApplicationStartup.Services
{
    public interface IRemoteAccessTopLevelDomainNameSetting : IReadSetting<string>
    {
    }
}
