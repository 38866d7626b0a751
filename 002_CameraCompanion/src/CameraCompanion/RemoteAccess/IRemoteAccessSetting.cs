/*
 * Readable, writable application-site setting holding the serializable remote access settings.
 */
using Common.Settings;

namespace CameraCompanion.RemoteAccess
{
    public interface IRemoteAccessSetting : IApplicationSiteSetting<RemoteAccessSettingsSerializable>, IReadWriteSetting<RemoteAccessSettingsSerializable>
    {
    }
}
