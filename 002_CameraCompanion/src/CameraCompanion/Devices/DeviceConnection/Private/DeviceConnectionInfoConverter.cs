/*
 * Builds the remote-access address for a device from its serial number. The upper-cased serial, a
 * hash of it and the configured top-level domain name are joined by dots, and the port is always
 * 80.
 */
using Telvonex.Core.Contracts;
using Telvonex.RemoteAccess.Signing;
using CameraCompanion.RemoteAccess;
using System.Globalization;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    internal class DeviceConnectionInfoConverter : IConnectionInfoConverter
    {
        private const string RemoteAccessAddress = "{0}.{1}.{2}";
        private const int DefaultHttpPort = 80;

        private readonly IHashCalculator hashCalculator;
        private readonly IRemoteAccessTopLevelDomainNameSetting domainNameSetting;

        public DeviceConnectionInfoConverter(IHashCalculator hashCalculator, IRemoteAccessTopLevelDomainNameSetting domainNameSetting)
        {
            this.hashCalculator = hashCalculator;
            this.domainNameSetting = domainNameSetting;
        }

        public DeviceConnectionInfo ConvertToRemote(DeviceConnectionInfo connectionInfo)
        {
            var serialNumber = connectionInfo.SerialNumber;
            var deviceNameLowerCase = serialNumber.ToUpperInvariant();
            var hashString = hashCalculator.ComputeHash(deviceNameLowerCase);
            // For serial "abc123" this gives "ABC123.<hash of ABC123>.<domain>". The returned info
            // keeps the serial exactly as it was passed in, not upper-cased.
            var address = string.Format(CultureInfo.InvariantCulture, RemoteAccessAddress, deviceNameLowerCase, hashString, domainNameSetting.Value);
            return new DeviceConnectionInfo(serialNumber, new ConnectionInfo(address, DeviceConnectionInfoConverter.DefaultHttpPort));
        }
    }
}
