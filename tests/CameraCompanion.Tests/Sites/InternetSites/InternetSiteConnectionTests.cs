/*
 * Tests the device connections IInternetSiteConnectionService gives for an internet site's
 * cameras. The test resolves each connection's address task and checks the order in which the
 * addresses come back.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Tests.SignIn;
using Xunit;

namespace CameraCompanion.Tests.Sites.InternetSites
{
    public sealed class InternetSiteConnectionTests : IDisposable
    {
        private readonly WebServices webServices = new WebServices();

        public void Dispose()
        {
            webServices.Dispose();
        }

        [Fact]
        public async Task AnInternetCameraIsReachedAtItsLocalThenExternalThenManualAddressOncePerDevice()
        {
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                var dual = new InternetCamera("ACCC8E000003", "Dual", 0, "192.168.0.92", 80, null, IPAddress.Parse("10.0.0.5"), 8080, IPAddress.Parse("203.0.113.7"), 443);
                var site = new InternetSite("id", 1, 1, "Office", new[]
                {
                    dual,
                    new InternetCamera("ACCC8E000003", "Dual 2", 1, "192.168.0.92", 80, null, null, null, null, null)
                });

                var connections = program.Resolve<IInternetSiteConnectionService>().GetConnections(site, CancellationToken.None).ToList();
                var addresses = await Task.WhenAll(connections.Select(c => c.DeviceConnectionInfoTask));

                Assert.All(connections, c => Assert.Equal("ACCC8E000003", c.SerialNumber));
                // Three connections are expected, their resolved addresses in this order, and each
                // carries the shared serial number.
                Assert.Equal(new[] { "10.0.0.5:8080", "203.0.113.7:443", "192.168.0.92:80" }, addresses.Select(a => a.Address + ":" + a.Port));
            }
        }
    }
}
