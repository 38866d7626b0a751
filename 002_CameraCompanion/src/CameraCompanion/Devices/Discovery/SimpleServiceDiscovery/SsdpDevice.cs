/*
 * Immutable record of the descriptive fields of a device found during discovery: names,
 * manufacturer, address strings, device type, description URI, unique device name and serial
 * number. The constructor only copies its arguments and checks none of them, so any property may
 * be null.
 */
using System;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery
{
#pragma warning disable 1591
	public class SsdpDevice
	{
		public SsdpDevice(string name, string manufacturer, string address, string deviceType, Uri deviceDescriptionAddress,
			string modelName, string uniqueDeviceName, string addressBase, string serialNumber)
		{
			Name = name;
			Manufacturer = manufacturer;
			Address = address;
			DeviceType = deviceType;
			DeviceDescriptionAddress = deviceDescriptionAddress;
			ModelName = modelName;
			UniqueDeviceName = uniqueDeviceName;
			AddressBase = addressBase;
			SerialNumber = serialNumber;
		}

		public string Name { get; }

		public string Manufacturer { get; }

		public string Address { get; }

		public string DeviceType { get; }

		public Uri DeviceDescriptionAddress { get; }

		public string AddressBase { get; }

		public string ModelName { get; }

		public string UniqueDeviceName { get; }

		public string SerialNumber { get; }
	}
#pragma warning restore 1591
}
