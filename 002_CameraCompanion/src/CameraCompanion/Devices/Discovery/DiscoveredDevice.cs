/*
 * Identifies a device found on the network by endpoint, optional link-local endpoint, serial
 * number and interface address, with value equality over all four so that equal finds compare
 * equal wherever they are stored.
 */
using System.Net;
using Telvonex.Core;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Devices.Discovery
{
	public class DiscoveredDevice
	{
		public DiscoveredDevice(IPEndPoint address, string serialNumber, IPAddress interfaceAddress, IPEndPoint linkLocal = null)
		{
			// Either endpoint may be null, but not both; serialNumber and interfaceAddress are not
			// checked.
			Parameter.Requires(address != null || linkLocal != null, "Address and LinkLocal can not both be null!");
			Address = address;
			LinkLocal = linkLocal;
			SerialNumber = serialNumber;
			InterfaceAddress = interfaceAddress;
		}

		public IPEndPoint Address { get; private set; }

		public IPEndPoint LinkLocal { get; private set; }

		public string SerialNumber { get; private set; }

		public IPAddress InterfaceAddress { get; private set; }

		public override bool Equals(object obj)
		{
			DiscoveredDevice device = obj as DiscoveredDevice;

			if (device == null)
			{
				return false;
			}

			return Equals(Address, device.Address) &&
					Equals(InterfaceAddress, device.InterfaceAddress) &&
					Equals(LinkLocal, device.LinkLocal) &&
					SerialNumber == device.SerialNumber;
		}

		public override int GetHashCode()
		{
			// Null members contribute 0, and Equals compares the same four members, so equal
			// instances give equal hashes.
			return (Address?.GetHashCode() ?? 0) ^ (InterfaceAddress?.GetHashCode() ?? 0) ^ (LinkLocal?.GetHashCode() ?? 0) ^ (SerialNumber?.GetHashCode() ?? 0);
		}
	}
}
