/*
 * Runs unfiltered device discovery for the login screen. Each device connection that is found goes
 * to the caller's callback until the search ends or the token is cancelled.
 */
using System;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace CameraCompanion.LogIn.Private
{
    internal class LogInDiscoveryService : ILogInDiscoveryService
    {
        private readonly Devices.Discovery.IDeviceDiscoveryService deviceDiscoveryService;

        public LogInDiscoveryService(Devices.Discovery.IDeviceDiscoveryService deviceDiscoveryService)
        {
            this.deviceDiscoveryService = deviceDiscoveryService;
        }

        public async Task StartDiscoveryAsync(
            Action<Devices.DeviceConnection.DeviceConnectionInfo> reportDeviceAction,
            System.Threading.CancellationToken ct)
        {
            try
            {
                await deviceDiscoveryService.GetDevicesUnfilteredAsync(reportDeviceAction, ct);
            }
            catch (OperationCanceledException)
            {
                Log.Info("Search stopped");
            }
        }
    }
}
