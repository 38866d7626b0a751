/*
 * Event payload carrying one DiscoveredDevice; the constructor rejects null, so Device is never
 * null.
 */
using System;
using Telvonex.Core;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Devices.Discovery
{
	public class DiscoveredDeviceEventArgs : EventArgs
	{
		public DiscoveredDeviceEventArgs(DiscoveredDevice device)
		{
			Parameter.RequiresNotNull(device, "device");
			Device = device;
		}

		public DiscoveredDevice Device { get; private set; }
	}
}
