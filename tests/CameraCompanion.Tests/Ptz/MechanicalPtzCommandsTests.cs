using System;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Components.LiveView.Ptz;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix.Ptz;
using Xunit;

namespace CameraCompanion.Tests.Ptz
{
    /// <summary>
    /// The commands of the main video's mechanical PTZ (the centre-on-point command takes a WPF Point, which the test
    /// host cannot load: the PTZ service under it is tested).
    /// </summary>
    public class MechanicalPtzCommandsTests
    {
        [Fact]
        public async Task ZoomAndDirectionCommandsMoveTheCamera()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Device("5CF2A0100001");
                var commands = program.Resolve<Func<Camera, IMechanicalPtzCommands>>()(program.AddToSite(device));
                // Set by hand because program.AddToSite leaves the parameters cache unrefreshed.
                // While a flag is false, its commands cannot execute (see the last test).
                commands.HasPtzSupport = commands.HasZoomSupport = true;

                // The zoom is a step from Home's zoom of 1, so the camera ends at 1 + 1000 = 1001.
                await ((RelayCommandAsync)commands.ZoomCommand).ExecuteAsync(1000);
                await ((RelayCommandAsync)commands.PanTiltCommand).ExecuteAsync(PtzDirection.Left);

                // From Home (0, -30, 1): a quarter of the view (about 32 degrees wide at zoom 1001) to the left.
                var position = device.PtzPosition(0);
                Assert.Equal(1001, position.Zoom);
                // Compared to 3 decimals because the pan is a computed share of the field of view.
                // A view 32 degrees wide gives -8.
                Assert.Equal(-StandInDevice.FieldOfView(1001) / 4, position.Pan, 3);
                Assert.Equal(-30, position.Tilt);
            }
        }

        [Fact]
        public async Task PointOfTheVideoBecomesItsCentre()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Device("5CF2A0100001");
                var camera = program.AddToSite(device);
                // 0 is the video source index, which PtzTests takes from camera.VideoSourceIndex.
                var ptzDevice = new LiveView.MechanicalPtz.PtzDevice(camera.Id, camera.Address, camera.Port, camera.Credentials, 0);

                // The right edge, halfway up: half the view (60 degrees wide at zoom 1) to the right.
                await program.Resolve<LiveView.MechanicalPtz.IPtzService>().CenterOnPointAsync(ptzDevice, 1, 0.5);

                // At zoom 1 the view is 60 degrees wide. x = 1 is the right edge, so the pan moves
                // 60 / 2 = 30. y = 0.5 is the middle, so the tilt stays at Home's -30.
                Assert.Equal(new PtzPosition(30, -30, 1), device.PtzPosition(0));
            }
        }

        [Fact]
        public void CommandsWaitForTheCameraToPanTiltOrZoom()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var commands = program.Resolve<Func<Camera, IMechanicalPtzCommands>>()(program.AddToSite(network.Device("5CF2A0100001")));
                commands.HasZoomSupport = true;

                Assert.False(commands.PanTiltCommand.CanExecute(PtzDirection.Up));
                Assert.False(commands.CenterOnPointCommand.CanExecute(null));
                // Only zoom support is set, so pan-tilt and centre-on-point stay disabled while
                // zoom can run.
                Assert.True(commands.ZoomCommand.CanExecute(1000));
            }
        }
    }
}
