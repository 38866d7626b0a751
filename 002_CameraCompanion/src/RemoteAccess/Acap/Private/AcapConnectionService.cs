/*
 * Checks whether a camera can be reached through its remote connection details, trying several
 * times. The camera's serial number, address and port become local connection info, and the
 * injected converter turns that into remote info. The connectivity service is then polled with the
 * camera's credentials, with a five-second wait between failed attempts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class AcapConnectionService : IAcapConnectionService
    {
        private static readonly TimeSpan Delaytime = TimeSpan.FromSeconds(5);   
        private readonly IDeviceConnectivityService deviceConnectivityService;
        private readonly IConnectionInfoConverter connectionInfoCoverter;

        public AcapConnectionService(IDeviceConnectivityService deviceConnectivityService, IConnectionInfoConverter connectionInfoCoverter)
        {
            this.deviceConnectivityService = deviceConnectivityService;
            this.connectionInfoCoverter = connectionInfoCoverter;
        }

        public async Task<bool> TestConnectivityAsync(Camera camera, CancellationToken ct, int maxConnectionAttempts)
        {
            DeviceConnectionInfo localInfo = new DeviceConnectionInfo(camera.SerialNumber, camera.Address, camera.Port);
            DeviceConnectionInfo remoteInfo = connectionInfoCoverter.ConvertToRemote(localInfo);

            for (int i = 0; i < maxConnectionAttempts; i++)
            {
                bool connected = await deviceConnectivityService.CheckConnectivityAsync(remoteInfo, camera.Credentials, ct);
                if (connected)
                {
                    return true;
                }
                // There is no wait after the last attempt. With maxConnectionAttempts 6 that means
                // at most five waits of five seconds each. Zero or a negative count returns false
                // without any check.
                if (i + 1 != maxConnectionAttempts)
                {
                    await Task.Delay(Delaytime, ct);
                }
            }

            return false;
        }
    }
}
