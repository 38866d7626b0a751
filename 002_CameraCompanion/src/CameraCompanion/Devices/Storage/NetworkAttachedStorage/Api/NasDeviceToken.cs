/*
 * Immutable bundle of a NAS host, its API port and an opaque token object; the constructor
 * requires host and token to be non-null and the port to be non-negative.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using Telvonex.Core.Contracts;

    public class NasDeviceToken
    {
        public NasDeviceToken(string host, int apiPort, object token)
        {
            Parameter.RequiresNotNull(host);
            Parameter.Requires(apiPort >= 0, "apiPort");
            Parameter.RequiresNotNull(token);

            Host = host;
            ApiPort = apiPort;
            Token = token;
        }

        public string Host { get; private set; }

        public int ApiPort { get; private set; }

        public object Token { get; private set; }
    }
}
