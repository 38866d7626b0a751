using System;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Common.Net;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    /// <summary>
    /// A device can be contacted when its web server answers a request at the device's address and port, whatever the
    /// answer is (a wrong password still gets an answer from the device).
    /// </summary>
    internal class DeviceConnectivityService : IDeviceConnectivityService
    {
        private const string DeviceAddress = "http://{0}:{1}/";

        private readonly IBasicAuthenticationWebTaskClient webTaskClient;

        public DeviceConnectivityService(IBasicAuthenticationWebTaskClient webTaskClient)
        {
            this.webTaskClient = webTaskClient;
        }

        public Task<bool> TryContactDeviceAsync(DeviceConnectionInfo deviceConnection, NetworkCredential credentials, CancellationToken ct)
        {
            return CheckConnectivityAsync(deviceConnection, credentials, ct);
        }

        public async Task<bool> CheckConnectivityAsync(DeviceConnectionInfo deviceConnection, NetworkCredential credentials, CancellationToken ct)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, DeviceAddress, deviceConnection.Address, deviceConnection.Port));
            try
            {
                await webTaskClient.GetStringAsync(uri, credentials, ct);
                return true;
            }
            catch (WebException e)
            {
                ct.ThrowIfCancellationRequested();
                Log.Info("Device {0} at {1}: {2}", deviceConnection.SerialNumber, uri, e.Message);
                return e.Response != null;
            }
        }
    }
}
