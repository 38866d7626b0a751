/*
 * Value types for reaching a device. ConnectionInfo holds an address and port, and
 * DeviceConnectionInfo adds the serial number and equality over all three. AsyncDeviceConnection
 * pairs a serial number with a pending lookup of its connection, plus a flag telling whether that
 * connection is local.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection
{
    public class ConnectionInfo
    {
        private readonly string address;
        private readonly int port;

        public ConnectionInfo(string address, int port)
        {
            this.address = address;
            this.port = port;
        }

        public string Address
        {
            get
            {
                return address;
            }
        }

        public int Port
        {
            get
            {
                return port;
            }
        }
    }

    public class AsyncDeviceConnection
    {
        private readonly string serialNumber;
        private readonly Task<DeviceConnectionInfo> deviceConnectionInfoTask;

        public AsyncDeviceConnection(string serialNumber, Task<DeviceConnectionInfo> deviceConnectionInfoTask)
        {
            this.serialNumber = serialNumber;
            this.deviceConnectionInfoTask = deviceConnectionInfoTask;
            // The two-argument constructor marks a connection as not local; only the
            // three-argument overload can set it to true.
            IsLocalConnection = false;
        }

        public AsyncDeviceConnection(string serialNumber, Task<DeviceConnectionInfo> deviceConnectionInfoTask, bool isLocalConnection) 
            : this(serialNumber, deviceConnectionInfoTask)
        {
            IsLocalConnection = isLocalConnection;
        }

        public string SerialNumber { get { return serialNumber; } }

        public Task<DeviceConnectionInfo> DeviceConnectionInfoTask { get { return deviceConnectionInfoTask; } }

        public bool IsLocalConnection { get; private set; }
    }

    public class DeviceConnectionInfo : ConnectionInfo, IEquatable<DeviceConnectionInfo>
    {
        private readonly string serialNumber;

        public DeviceConnectionInfo(string serialNumber, string address, int port) 
            : this(serialNumber, new ConnectionInfo(address, port))
        {
        }

        /// <summary>
        /// Only the address and port are read from connectionInfo, so passing another
        /// DeviceConnectionInfo drops its serial number in favour of the one given here.
        /// </summary>
        public DeviceConnectionInfo(string serialNumber, ConnectionInfo connectionInfo) 
            : base(connectionInfo.Address, connectionInfo.Port)
        {
            this.serialNumber = serialNumber;
        }

        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
        }

        /// <summary>
        /// Two instances are equal only when serial number, address and port all match. String
        /// comparison here is ordinal and case-sensitive, so "abc" and "ABC" differ, and a null
        /// argument gives false.
        /// </summary>
        public bool Equals(DeviceConnectionInfo other) 
        {
            if (other == null)
            {
                return false;
            }

            return this.SerialNumber == other.SerialNumber && this.Address == other.Address && this.Port == other.Port;
        }

        public override int GetHashCode()
        {
            // XOR of the three field hashes, consistent with Equals because equal instances share
            // all three values.
            return this.SerialNumber.GetHashCode() ^ this.Address.GetHashCode() ^ this.Port.GetHashCode();
        }
    }
}
