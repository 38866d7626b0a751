/*
 * Builds a DeviceConnectionInfo from a serial number, address and port, passing all three straight
 * through without checking or changing them.
 */
using CameraCompanion.Components.SetupWizard.AddCameras;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    internal class DeviceConnectionInfoFactory : IDeviceConnectionInfoFactory
    {
        public DeviceConnectionInfo CreateDeviceConnectionInfo(string serialNumber, string address, int port)
        {
            return new DeviceConnectionInfo(serialNumber, address, port);
        }
    }
}
