/*
 * Starts a discovery that reports devices' connection info through the callback; it takes a
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.LogIn.Private
{
    internal interface ILogInDiscoveryService
    {
        Task StartDiscoveryAsync(Action<DeviceConnectionInfo> reportDeviceAction, CancellationToken ct);
    }
}
