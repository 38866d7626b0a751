using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Device connection info factory.
    /// </summary>
    public interface IDeviceConnectionInfoFactory
    {
        /// <summary>
        /// Creates the device connection information.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="address">The device address.</param>
        /// <param name="port">The device port.</param>
        /// <returns>The <see cref="DeviceConnectionInfo"/>.</returns>
        DeviceConnectionInfo CreateDeviceConnectionInfo(string serialNumber, string address, int port);
    }
}
