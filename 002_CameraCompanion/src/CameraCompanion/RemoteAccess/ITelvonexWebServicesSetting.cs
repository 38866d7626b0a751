/*
 * Read-only setting holding the hosts of the web services.
 */
using CameraCompanion.RemoteAccess.Private.TelvonexWebHostAddresses;
using Common.Settings;

namespace CameraCompanion.RemoteAccess
{
    public interface ITelvonexWebServicesSetting : IReadSetting<WebServiceHosts>
    {
    }
}
