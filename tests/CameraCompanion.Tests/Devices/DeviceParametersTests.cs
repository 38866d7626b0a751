/*
 * Exercises the parameter client and the parameters cache against StandInNetwork cameras through
 * StandInProgram. The client tests write and read parameters and check the values the camera
 * object itself holds; the cache tests add cameras to the site with AddToSite and read their
 * capabilities by camera id. The cache keeps what it last read: GetParametersAsync returns that,
 * GetRefreshedParametersAsync reads the camera again and keeps the new values, and an id not on
 * the site raises CameraRemovedException for both.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using DeviceStandIn;
using Telvonex.Vapix;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class DeviceParametersTests
    {
        /// <summary>
        /// A writable parameter, used for the round trip.
        /// </summary>
        private const string NtpServer = "Time.NTP.Server";
        /// <summary>
        /// A parameter the camera refuses to change through requests; the cache test changes it
        /// directly on the camera object.
        /// </summary>
        private const string LightControl = "Properties.LightControl.LightControl";

        [Fact]
        public async Task ParameterSetOnACameraIsWhatTheCameraThenHas()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Cameras[0];
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                var paramClient = program.Resolve<IDeviceParamClient>();

                // Written through the client, then checked on the camera object itself and read
                // back through the client.
                await paramClient.SetParametersAsync(device, new NameValueCollection { { NtpServer, "192.168.0.1" } }, CancellationToken.None);

                Assert.Equal("192.168.0.1", camera.GetParameter(NtpServer));
                // Several names in one read, with the result looked up by name.
                var read = await paramClient.GetParametersAsync(device, new[] { NtpServer, "Brand.ProdShortName" }, CancellationToken.None);
                Assert.Equal("192.168.0.1", read[NtpServer]);
                Assert.Equal(camera.GetParameter("Brand.ProdShortName"), read["Brand.ProdShortName"]);
            }
        }

        [Fact]
        public async Task CameraRefusesToChangeItsReadOnlyParameters()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Cameras[0];
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                var paramClient = program.Resolve<IDeviceParamClient>();

                foreach (var readOnly in new[] { LightControl, "Brand.ProdShortName" })
                {
                    var before = camera.GetParameter(readOnly);
                    // The refusal has to surface as an exception, and the value has to stay as it
                    // was.
                    await Assert.ThrowsAsync<VapixException>(() =>
                        paramClient.SetParametersAsync(device, new NameValueCollection { { readOnly, "changed" } }, CancellationToken.None));
                    Assert.Equal(before, camera.GetParameter(readOnly));
                }
            }
        }

        [Fact]
        public async Task CacheTellsWhatEachCameraOfTheSiteCanDo()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var cache = program.Resolve<IDeviceParametersCache>();

                // Each camera is added to the site first, since the cache knows cameras by their
                // site id.
                var dome = await cache.GetRefreshedParametersAsync(program.AddToSite(network.Device("5CF2A0100001")).Id, CancellationToken.None);
                var bullet = await cache.GetRefreshedParametersAsync(program.AddToSite(network.Device("5CF2A0100002")).Id, CancellationToken.None);
                // The second argument, 1, picks the camera's second video source, whose parameters
                // differ from the first one's.
                var secondSensor = await cache.GetRefreshedParametersAsync(program.AddToSite(network.Device("5CF2A0100003"), 1).Id, CancellationToken.None);

                Assert.True(dome.HasPtzSupport && dome.HasZoomSupport);
                Assert.False(dome.HasPirSupport || dome.HasLightSupport || dome.IsMultiplePortDevice);
                Assert.True(bullet.HasPirSupport && bullet.HasLightSupport);
                Assert.False(bullet.HasPtzSupport);
                Assert.True(secondSensor.IsMultiplePortDevice);
                Assert.False(secondSensor.IsMultipleViewDevice);
                // Resolutions come in the camera's order, largest first.
                Assert.Equal(new[] { "800x600", "640x480", "320x240", "160x120" }, secondSensor.Resolutions.Select(resolution => resolution.ToString()));
            }
        }

        [Fact]
        public async Task CacheGivesWhatItLearntUntilItIsRefreshed()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var standInCamera = network.Device("5CF2A0100002");
                var camera = program.AddToSite(standInCamera);
                var cache = program.Resolve<IDeviceParametersCache>();
                // The first refresh learns that the camera has light control.
                Assert.True((await cache.GetRefreshedParametersAsync(camera.Id, CancellationToken.None)).HasLightSupport);

                // The camera loses its light control, as with other firmware (no request may change it).
                standInCamera.SetParameter(LightControl, "no");

                // After the camera changed, the plain read still gives the stored value.
                Assert.True((await cache.GetParametersAsync(camera.Id)).HasLightSupport);
                // A refresh reads the change, and later plain reads give the new value.
                Assert.False((await cache.GetRefreshedParametersAsync(camera.Id, CancellationToken.None)).HasLightSupport);
                Assert.False((await cache.GetParametersAsync(camera.Id)).HasLightSupport);
            }
        }

        [Fact]
        public async Task CacheKnowsTheCamerasOfTheSiteFromTheirAdditionUntilTheirRemoval()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var cache = program.Resolve<IDeviceParametersCache>();
                var id = new CameraId(Guid.NewGuid());
                // An id that was never added fails the same way as a removed one, with or without
                // refresh.
                await Assert.ThrowsAsync<CameraRemovedException>(() => cache.GetRefreshedParametersAsync(id, CancellationToken.None));
                await Assert.ThrowsAsync<CameraRemovedException>(() => cache.GetParametersAsync(id));

                var camera = program.AddToSite(network.Device("5CF2A0100001"));
                // Right after AddToSite, the plain read already knows the camera's PTZ support
                // without an explicit refresh.
                Assert.True((await cache.GetParametersAsync(camera.Id)).HasPtzSupport);

                program.Resolve<ICameraService>().Remove(camera.Id);
                // After removal through the camera service, the cache no longer gives the camera's
                // parameters.
                await Assert.ThrowsAsync<CameraRemovedException>(() => cache.GetParametersAsync(camera.Id));
            }
        }
    }
}
