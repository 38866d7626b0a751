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
    /// UPnP on a stand-in camera: NAT traversal turned on and off through the camera's parameters, and UPnP seen as on
    /// only while both NAT traversal and the maker's dynamic DNS service are on.
    /// </summary>
    public class UpnpTests
    {
        private const string NatTraversal = "Network.UPnP.NATTraversal.Enabled";
        private const string TelvonexNS = "Network.TelvonexNS.Enabled";

        [Fact]
        public async Task NatTraversalTurnedOnAndOffIsReadBackAndMakesUpnpOnWhileTheDynamicDnsServiceIsOn()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[0];
                device.SetParameter(NatTraversal, "no");
                device.SetParameter(TelvonexNS, "yes");
                var camera = program.AddToSite(device);
                var gateway = program.Resolve<IGatewayService>();
                var upnp = program.Resolve<IUpnpService>();
                Assert.False(await upnp.IsUpnpEnabledAsync(camera, CancellationToken.None));

                await gateway.EnableNATTraversalAsync(camera);

                Assert.Equal("yes", device.GetParameter(NatTraversal));
                Assert.True(await gateway.IsNATEnabledAsync(camera));
                Assert.True(await upnp.IsUpnpEnabledAsync(camera, CancellationToken.None));

                device.SetParameter(TelvonexNS, "no");
                Assert.False(await upnp.IsUpnpEnabledAsync(camera, CancellationToken.None));

                await gateway.DisableNATTraversalAsync(camera);

                Assert.Equal("no", device.GetParameter(NatTraversal));
                Assert.False(await gateway.IsNATEnabledAsync(camera));
            }
        }
    }
}
