/*
 * Checks that a device's remote address is built from its serial number in upper case, the hash of
 * that upper-case serial and the remote access domain from the settings, on port 80, while the
 * serial number itself keeps its case.
 */
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Settings;
using Telvonex.RemoteAccess.Signing;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class DeviceConnectionInfoConverterTests
    {
        [Fact]
        public void RemoteAddressIsTheSerialNumberAndItsHashInTheRemoteAccessDomainOnPort80()
        {
            using (var settings = new ApplicationSettingsFolder())
            {
                var domain = settings.Write(new RemoteAccessTopLevelDomainNameSetting(), "remote.test");
                // The expected hash is taken of the upper-case serial, although the info below
                // carries the serial in lower case.
                var hash = new HashCalculator().ComputeHash("ACCC8E0A1B2C");

                var remote = new DeviceConnectionInfoConverter(new HashCalculator(), domain)
                    .ConvertToRemote(new DeviceConnectionInfo("accc8e0a1b2c", "192.168.1.20", 8080));

                Assert.Equal("accc8e0a1b2c", remote.SerialNumber);
                // For serial accc8e0a1b2c the address is ACCC8E0A1B2C, a dot, the hash, a dot and
                // the domain remote.test.
                Assert.Equal("ACCC8E0A1B2C." + hash + ".remote.test", remote.Address);
                Assert.Equal(80, remote.Port);
            }
        }
    }
}
