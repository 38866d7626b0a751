using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.LiveView.Light.Private;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Xunit;

namespace CameraCompanion.Tests.Ptz
{
    /// <summary>
    /// The light's view model shows a WPF Visibility, which the test host cannot load: its service is tested.
    /// </summary>
    public class LightTests
    {
        [Fact]
        public async Task LightSwitchedOnAndOffOnTheCamera()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                // The device with this id has a light, as the assertions show, while the device in
                // the next test has none.
                var device = network.Device("5CF2A0100002");
                var camera = PtzTests.AddToSite(program, device);
                var light = program.Resolve<ILightControlService>();

                Assert.True(await light.GetLightExistsAsync(camera));
                // The intensity passed here arrives unchanged on the device.
                await light.TurnLightOnAsync(camera, 90, CancellationToken.None);
                Assert.True(device.IsLightOn);
                Assert.Equal(90, device.LightIntensity);
                // The service reads the light's state back from the camera, so it agrees with the
                // device.
                Assert.True(await light.IsLightOnAsync(camera, CancellationToken.None));

                await light.TurnLightOffAsync(camera, CancellationToken.None);
                Assert.False(device.IsLightOn);
                Assert.False(await light.IsLightOnAsync(camera, CancellationToken.None));
            }
        }

        [Fact]
        public async Task CameraWithoutLightHasNoneAndRefusesToSwitchIt()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = PtzTests.AddToSite(program, network.Device("5CF2A0100001"));
                var light = program.Resolve<ILightControlService>();

                Assert.False(await light.GetLightExistsAsync(camera));
                // Switching on a camera with no light fails with a VapixException rather than
                // being ignored.
                await Assert.ThrowsAsync<VapixException>(() => light.TurnLightOnAsync(camera, 90, CancellationToken.None));
            }
        }
    }
}
