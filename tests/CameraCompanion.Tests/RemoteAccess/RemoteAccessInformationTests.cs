/*
 * A WebServicesProgram gives these tests its container, and the tests make no web request. One
 * test makes a camera's remote address with the connection info converter and checks that the
 * information service calls it remote and the camera's local address not. The other checks host
 * names against the top-level domain setting before and after that setting is rewritten.
 */
using System;
using System.Net;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.RemoteAccess;
using CameraCompanion.Tests.SignIn;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.RemoteAccess
{
    /// <summary>
    /// How the program tells a camera reached through remote access: its address is a host name in the remote access
    /// domain, the top-level domain name of the application settings.
    /// </summary>
    public sealed class RemoteAccessInformationTests : IDisposable
    {
        private readonly WebServicesProgram program = new WebServicesProgram("http://127.0.0.1:9/");

        public void Dispose()
        {
            program.Dispose();
        }

        [Fact]
        public void ACameraAtItsRemoteAccessAddressIsRemoteAndAtItsNetworkAddressIsNot()
        {
            // The converter's remote address is what IsRemote must recognise; the same camera's
            // local address must not be recognised.
            var remote = program.Resolve<IConnectionInfoConverter>().ConvertToRemote(new DeviceConnectionInfo("accc8e000001", "192.168.0.20", 80));
            var information = program.Resolve<IRemoteAccessInformationService>();

            Assert.True(information.IsRemote(CameraAt(remote.Address)));
            Assert.False(information.IsRemote(CameraAt("192.168.0.20")));
        }

        [Fact]
        public void AnAddressIsRemoteOnlyUnderTheTopLevelDomainNameOfTheSettings()
        {
            var information = program.Resolve<IRemoteAccessInformationService>();

            // Case is ignored, and only names ending in the whole domain as their last label
            // match. A bare name, a hyphen-joined name or a name under another domain do not
            // match, and empty and null are false.
            Assert.True(information.IsRemote("ACCC8E000001.5d1c0a2f.REMOTE"));
            Assert.False(information.IsRemote("remote"));
            Assert.False(information.IsRemote("camera-remote"));
            Assert.False(information.IsRemote("camera.remote.example.com"));
            Assert.False(information.IsRemote(string.Empty));
            Assert.False(information.IsRemote((string)null));

            // Rewriting the setting changes the domain matched at once, on the same service
            // instance.
            program.Resolve<ISettingsService>().WriteSetting(program.Resolve<IRemoteAccessTopLevelDomainNameSetting>(), "remote.example.com");

            Assert.True(information.IsRemote("camera.remote.example.com"));
            Assert.False(information.IsRemote("ACCC8E000001.5d1c0a2f.remote"));
        }

        private static Camera CameraAt(string address)
        {
            return new Camera(new CameraId(Guid.NewGuid()), "Entrance", address, 80, "ACCC8E000001", new NetworkCredential(), 0);
        }
    }
}
