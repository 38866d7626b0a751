using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.RemoteAccess
{
    /// <summary>
    /// UPnP on a stand-in camera: NAT traversal turned on through the camera's parameters, UPnP seen as on only while both
    /// NAT traversal and the maker's dynamic DNS service are on, and disabling UPnP (as the remote-access page does once
    /// remote access is set up) leaves the dynamic DNS service and turns both off.
    /// </summary>
    public class UpnpTests
    {
        private const string NatTraversal = "Network.UPnP.NATTraversal.Enabled";
        private const string TelvonexNS = "Network.TelvonexNS.Enabled";

        [Fact]
        public async Task NatTraversalTurnedOnMakesUpnpOnWhileTheDynamicDnsServiceIsOnAndDisablingUpnpTurnsBothOff()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[0];
                // The dynamic DNS service is on from the start. With NAT traversal still off, UPnP
                // is not on yet.
                device.SetParameter(TelvonexNS, "yes");
                var camera = program.AddToSite(device);
                var gateway = program.Resolve<IGatewayService>();
                var upnp = program.Resolve<IUpnpService>();
                Assert.False(await upnp.IsUpnpEnabledAsync(camera, CancellationToken.None));

                await gateway.EnableNATTraversalAsync(camera);

                Assert.Equal("yes", device.GetParameter(NatTraversal));
                Assert.True(await gateway.IsNATEnabledAsync(camera));
                Assert.True(await upnp.IsUpnpEnabledAsync(camera, CancellationToken.None));

                // Disabling answers true once both parameters are off.
                Assert.True(await upnp.DisableUpnpAsync(camera, CancellationToken.None));

                Assert.Equal("no", device.GetParameter(TelvonexNS));
                Assert.Equal("no", device.GetParameter(NatTraversal));
                Assert.False(await gateway.IsNATEnabledAsync(camera));
                // NAT traversal on by itself does not make UPnP on again while the dynamic DNS
                // service is off.
                device.SetParameter(NatTraversal, "yes");
                Assert.False(await upnp.IsUpnpEnabledAsync(camera, CancellationToken.None));
            }
        }
    }
}
