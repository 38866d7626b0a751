/*
 * Moves a camera's mechanical PTZ through the program's resolved presets view model, IPtzService
 * and joystick senders, and checks the result against the position the device reports for video
 * source 0. Each test starts a StandInNetwork and a StandInProgram bound to it, then adds a device
 * through AddToSite so the parameters cache already knows what the camera supports before any PTZ
 * code asks. Continuous moves are observed by polling: WaitUntil checks its condition every 20 ms
 * for up to 10 seconds, and Stopped compares two positions read 100 ms apart. The joystick senders
 * run until their token is canceled, and each test awaits the sending task after canceling so the
 * sender has finished before the position is checked.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.LiveView.Joystick.Private;
using CameraCompanion.LiveView.MechanicalPtz;
using CameraCompanion.LiveView.MechanicalPtz.Private;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Xunit;

namespace CameraCompanion.Tests.Ptz
{
    public class PtzTests
    {
        /// <summary>
        /// Serial numbers of two devices the StandInNetwork holds; the tests below show the first
        /// with presets Home, Entrance and Parking, and the second reporting no PTZ support.
        /// </summary>
        private const string PtzCamera = "5CF2A0100001";
        private const string FixedCamera = "5CF2A0100002";

        [Fact]
        public async Task PresetChosenMovesTheCameraThere()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Device(PtzCamera);
                var presets = program.Resolve<PtzPresetsControlViewModel>();

                // Awaited before the preset command so HasPtzSupport and PresetNames are filled
                // from the camera; the names keep the camera's order.
                await presets.UpdatePtzCapabilities(AddToSite(program, device));
                await presets.GotoPresetCommand.ExecuteAsync("Entrance");

                Assert.True(presets.HasPtzSupport);
                Assert.Equal(new[] { "Home", "Entrance", "Parking" }, presets.PresetNames);
                // PtzPosition takes pan, tilt and zoom in that order, so Entrance is pan 45.5,
                // tilt -20, zoom 2500.
                Assert.Equal(new PtzPosition(45.5, -20, 2500), device.PtzPosition(0));
            }
        }

        [Fact]
        public async Task CameraWithoutPtzHasNoPresets()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var presets = program.Resolve<PtzPresetsControlViewModel>();

                await presets.UpdatePtzCapabilities(AddToSite(program, network.Device(FixedCamera)));

                Assert.False(presets.HasPtzSupport);
                // A camera without PTZ gives an empty list, not null, since Assert.Empty would
                // fail on null.
                Assert.Empty(presets.PresetNames);
            }
        }

        [Fact]
        public async Task UnknownPresetIsRefusedAndTheCameraStaysWhereItIs()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Device(PtzCamera);
                var camera = AddToSite(program, device);
                var ptzDevice = new PtzDevice(camera.Id, camera.Address, camera.Port, camera.Credentials, camera.VideoSourceIndex);

                // The camera's refusal of a preset name it lacks surfaces as a VapixException from
                // GotoPresetAsync.
                await Assert.ThrowsAsync<VapixException>(() => program.Resolve<IPtzService>().GotoPresetAsync(ptzDevice, "Garden"));

                // Home, at (0, -30, 1), is where the device starts, so an unchanged position shows
                // that the refused call moved nothing.
                Assert.Equal(new PtzPosition(0, -30, 1), device.PtzPosition(0));
            }
        }

        [Fact]
        public async Task SiteViewerAccountWithThePtzRightMovesTheCamera()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Device(PtzCamera);
                var camera = AddToSite(program, device);
                // The string passed here is used below as the password of the ACCViewer user, so
                // the later move works only if the site has made that account on the camera with
                // the PTZ right the true argument asks for.
                await program.Resolve<IUserAccessService>().AddOrUpdateViewerAccountAsync("viewer1", true);

                var viewer = new PtzDevice(camera.Id, camera.Address, camera.Port, new NetworkCredential("ACCViewer", "viewer1"), camera.VideoSourceIndex);
                await program.Resolve<IPtzService>().GotoPresetAsync(viewer, "Entrance");

                Assert.Equal(new PtzPosition(45.5, -20, 2500), device.PtzPosition(0));
            }
        }

        [Fact]
        public async Task JoystickButtonSendsTheCameraToThePresetOfThatIndex()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            using (var cancel = new CancellationTokenSource())
            {
                var device = network.Device(PtzCamera);
                // The waiter shares the test's token with the sender, so one Cancel ends both the
                // waiting for buttons and the sending.
                var buttons = new ItemWaiter<int>(cancel.Token);
                var sending = program.Resolve<ICameraPtzPresetSender>().StartSendingGotoPresetAsync(AddToSite(program, device), buttons, cancel.Token);

                // Index 2 is expected to land at pan -120, tilt -10, zoom 1; the wait keys on the
                // pan alone, and the whole position is checked once sending has ended.
                buttons.Add(2);
                await WaitUntil(() => device.PtzPosition(0).Pan == -120);
                cancel.Cancel();
                await sending;

                Assert.Equal(new PtzPosition(-120, -10, 1), device.PtzPosition(0));
            }
        }

        [Fact]
        public async Task JoystickMovementPansTheCameraUntilItsCameraIsLeft()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            using (var cancel = new CancellationTokenSource())
            {
                var device = network.Device(PtzCamera);
                var movements = new ItemWaiter<CameraMovement>(cancel.Token);
                var sending = program.Resolve<ICameraPtzMoveSender>().StartSendingCameraMovementsAsync(AddToSite(program, device), movements, cancel.Token);

                // Only the first value is non-zero, so the camera pans while the tilt must stay at
                // -30.
                movements.Add(new CameraMovement(100, 0, 0));
                await WaitUntil(() => device.PtzPosition(0).Pan > 5);
                cancel.Cancel();
                await sending;
                // The camera must come to rest once sending ends; each try of Stopped costs about
                // 100 ms plus the 20 ms delay, so the 10-second wait allows roughly 80 tries.
                await WaitUntil(() => Stopped(device));

                // Stopped well before its pan limit (180), without tilting.
                Assert.InRange(device.PtzPosition(0).Pan, 5, 90);
                Assert.Equal(-30, device.PtzPosition(0).Tilt);
            }
        }

        [Fact]
        public async Task JoystickMovementPansTheCameraAgainAfterItsStop()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Device(PtzCamera);
                var camera = AddToSite(program, device);
                var sender = program.Resolve<ICameraPtzMoveSender>();

                // Two sessions of the same sender, each the same movement then its stop: the second moves the camera on.
                for (var session = 0; session < 2; session++)
                {
                    using (var cancel = new CancellationTokenSource())
                    {
                        // Read at the start of each session, so the second session's wait asks for
                        // five more degrees past where the first stop left the camera and times
                        // out if the sender cannot move it again.
                        var from = device.PtzPosition(0).Pan;
                        var movements = new ItemWaiter<CameraMovement>(cancel.Token);
                        var sending = sender.StartSendingCameraMovementsAsync(camera, movements, cancel.Token);
                        movements.Add(new CameraMovement(100, 0, 0));
                        await WaitUntil(() => device.PtzPosition(0).Pan > from + 5);
                        cancel.Cancel();
                        await sending;
                        await WaitUntil(() => Stopped(device));
                    }
                }
            }
        }

        [Fact]
        public async Task JoystickZoomsACameraThatZoomsButCannotPanOrTilt()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            using (var cancel = new CancellationTokenSource())
            {
                var device = network.Device(PtzCamera);
                // Set before AddToSite, whose cache refresh then learns that this camera can zoom
                // but not pan or tilt continuously.
                device.SetParameter("PTZ.Support.S1.ContinuousPan", "false");
                device.SetParameter("PTZ.Support.S1.ContinuousTilt", "false");
                var movements = new ItemWaiter<CameraMovement>(cancel.Token);
                var sending = program.Resolve<ICameraPtzMoveSender>().StartSendingCameraMovementsAsync(AddToSite(program, device), movements, cancel.Token);

                // Only the third value is non-zero, so only zoom can move; the test passes when
                // zoom passes 100 within the wait.
                movements.Add(new CameraMovement(0, 0, 50));
                await WaitUntil(() => device.PtzPosition(0).Zoom > 100);
                cancel.Cancel();
                await sending;
            }
        }

        /// <summary>
        /// Adds the camera to the site and has the parameters cache learn what it can do (nothing in the build hands the
        /// site's cameras to the cache yet).
        /// </summary>
        internal static Camera AddToSite(StandInProgram program, StandInDevice device)
        {
            var camera = program.AddToSite(device);
            // Blocks until the refresh ends, so callers get a camera whose parameters are already
            // in the cache.
            program.Resolve<IDeviceParametersCache>().GetRefreshedParametersAsync(camera.Id, CancellationToken.None).Wait();
            return camera;
        }

        private static bool Stopped(StandInDevice device)
        {
            // Two reads 100 ms apart; equal positions mean no movement over that span.
            var before = device.PtzPosition(0);
            Thread.Sleep(100);
            return device.PtzPosition(0).Equals(before);
        }

        private static async Task WaitUntil(Func<bool> condition)
        {
            // The condition is tried before the deadline is checked, so a condition that comes
            // true late still passes once more before the assert fails with "timed out".
            var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                await Task.Delay(20);
            }
        }
    }
}
