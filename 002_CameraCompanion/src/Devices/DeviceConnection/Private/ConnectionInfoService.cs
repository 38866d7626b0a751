/*
 * Keeps an in-memory map from device serial number to its latest known connection. Each update
 * overwrites the entry for its serial, and a lookup of an unknown serial logs a warning and
 * returns null.
 */
using System.Collections.Generic;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    [SingleInstance]
    internal class ConnectionInfoService : IConnectionInfoService
    {
        private readonly IDictionary<string, ConnectionInfo> connectionInfos;

        public ConnectionInfoService()
        {
            this.connectionInfos = new Dictionary<string, ConnectionInfo>();
        }

        public void UpdateConnectionInfo(IEnumerable<DeviceConnectionInfo> deviceConnections)
        {
            foreach (var deviceConnection in deviceConnections)
            {
                // Indexer assignment overwrites, so within one batch the last entry for a serial
                // wins.
                connectionInfos[deviceConnection.SerialNumber] = deviceConnection;
            }
        }

        public ConnectionInfo GetConnectionInfo(string serialNumber)
        {
            ConnectionInfo connection;
            if (!connectionInfos.TryGetValue(serialNumber, out connection))
            {
                Log.Warn("Connection for camera with serial number {0} not found.", serialNumber);
            }

            // TryGetValue leaves connection null on a miss, so callers must handle null.
            return connection;
        }
    }
}
