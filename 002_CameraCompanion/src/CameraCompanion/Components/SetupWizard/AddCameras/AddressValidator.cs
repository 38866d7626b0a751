using System;
using System.Globalization;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
	public static class AddressValidator
	{
		private const char PortSeparator = ':';
		private const string AddressPrefix = "http://";
		private const string Slash = "/";

		public static bool IsValid(string address)
		{
			Parameter.RequiresNotNull(address, "IsValid");
			if (address.StartsWith(AddressPrefix, StringComparison.OrdinalIgnoreCase))
			{
				address = address.Substring(AddressPrefix.Length);
			}

			if (address.EndsWith(Slash, StringComparison.OrdinalIgnoreCase))
			{
				address = address.Substring(0, address.Length - Slash.Length);
			}

			var addressAndPort = address.Split(PortSeparator);

			if (addressAndPort.Length > 2)
			{
				return false;
			}

			if (addressAndPort.Length == 2)
			{
				if (address.EndsWith(PortSeparator.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal))
				{
					return IsValid(address.Substring(0, address.Length - 1));
				}
			}

			if (!ValidateAddress(addressAndPort[0]))
			{
				return false;
			}

			if (addressAndPort.Length == 2 && !ValidatePort(addressAndPort[1]))
			{
				return false;
			}

			return true;
		}

		private static bool ValidateAddress(string address)
		{
			var parseResult = Uri.CheckHostName(address);
			// Uri.CheckHostName returns Basic or Unknown for text that is neither a DNS name nor
			// an IP address, and names longer than 254 characters are also refused.
			if (parseResult == UriHostNameType.Basic || parseResult == UriHostNameType.Unknown || address.Length > 254)
			{
				return false;
			}

			return true;
		}

		private static bool ValidatePort(string port)
		{
			int portValue;
			return int.TryParse(port, out portValue) && (portValue >= 0 && portValue <= 65535);
		}
	}
}
