/*
 * Takes device connection details in bulk and gives the connection info for one serial number.
 */
using System.Collections.Generic;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IConnectionInfoService
    {
        void UpdateConnectionInfo(IEnumerable<DeviceConnectionInfo> deviceConnections);

        ConnectionInfo GetConnectionInfo(string serialNumber);
    }
}
