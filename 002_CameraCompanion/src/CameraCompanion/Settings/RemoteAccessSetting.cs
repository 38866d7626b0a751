/*
 * Per-site application setting for remote access data. It defaults to null, so readers must handle
 * a missing value.
 */
using CameraCompanion.RemoteAccess;
using Common.Settings;

#pragma warning disable 169
namespace CameraCompanion.Settings
{
    internal class RemoteAccessSetting : ApplicationSiteSetting<RemoteAccessSettingsSerializable>, IRemoteAccessSetting
    {
        public RemoteAccessSetting()
            : base(null)
        {
        }
    }
}
