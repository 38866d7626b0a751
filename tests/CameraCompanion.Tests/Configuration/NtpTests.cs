using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.ValidationRules;
using CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    /// <summary>
    /// The time settings of the site's cameras (the NTP service under the time settings command and dialog, which take
    /// the view service and so cannot load here).
    /// </summary>
    public class NtpTests
    {
        [Fact]
        public async Task ACustomNtpServerIsSetOnEveryCameraAndReadBack()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                program.AddToSite(network.Cameras[0]);
                program.AddToSite(network.Cameras[1]);
                var ntp = program.Resolve<INtpService>();

                // The result covers every camera on the site, and Successful is false as soon as
                // one camera fails, as the second test shows.
                var result = await ntp.SetCustomNtpServerAsync("time.example.org", CancellationToken.None);

                Assert.True(result.Successful);
                Assert.All(network.Cameras.Take(2), camera =>
                {
                    Assert.Equal("time.example.org", camera.GetParameter("Time.NTP.Server"));
                    Assert.Equal("NTP", camera.GetParameter("Time.SyncSource"));
                });
                // Read back through the service: both cameras now hold the same custom address, so
                // the settings report it.
                var settings = await ntp.GetNtpSettingsAsync(CancellationToken.None);
                Assert.True(settings.IsAllCamerasUsingSameCustomNtp);
                Assert.Equal("time.example.org", settings.CustomNtpAddress);

                await ntp.SetDefaultNtpServerAsync(CancellationToken.None);

                // After the reset, every camera counts as using the default server again.
                Assert.True((await ntp.GetNtpSettingsAsync(CancellationToken.None)).IsAllCamerasUsingDefaultNtp);
            }
        }

        [Fact]
        public async Task ACameraThatCannotBeReachedIsReportedAndTheOthersAreSet()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                program.AddToSite(network.Cameras[0]);
                var unreachable = new Camera(new CameraId(Guid.NewGuid()), "Gone", "127.0.0.1", ClosedPort(), "5CF2A01000FF", new NetworkCredential(), 0);
                program.Resolve<ICameraService>().AddRange(new[] { unreachable });
                var ntp = program.Resolve<INtpService>();

                var result = await ntp.SetCustomNtpServerAsync("time.example.org", CancellationToken.None);

                Assert.False(result.Successful);
                // The error list holds exactly one camera, found by its serial number.
                Assert.Equal("5CF2A01000FF", result.CamerasWithError.Single().SerialNumber);
                Assert.Equal("time.example.org", network.Cameras[0].GetParameter("Time.NTP.Server"));
            }
        }

        [Fact]
        public void AnNtpAddressIsAHostNameOrAnAddressButNotTheUnsetOne()
        {
            var validator = new NtpAddressValidator();

            Assert.True(validator.Validate("pool.ntp.org"));
            Assert.True(validator.Validate("192.168.0.1"));
            // An address in form, but still rejected as the unset one.
            Assert.False(validator.Validate("0.0.0.0"));
            Assert.False(validator.Validate("not a host"));
            Assert.False(validator.Validate(""));
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose a free port, which is read and then
        /// released; until something else takes it, connections to it are refused.
        /// </summary>
        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
