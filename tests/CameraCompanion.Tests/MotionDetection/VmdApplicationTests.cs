using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Recordings.MotionDetection;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Xunit;

namespace CameraCompanion.Tests.MotionDetection
{
    /// <summary>
    /// VMD 2 and VMD 3, camera applications (ACAPs), under the motion detection dialog (whose view models hold WPF points and
    /// so cannot load here): installed from the program's package, started, their areas set through the applications client
    /// on the stand-in camera and read back, stopped and removed.
    /// </summary>
    public sealed class VmdApplicationTests : System.IDisposable
    {
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;

        public VmdApplicationTests()
        {
            program = new StandInProgram(network);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task Vmd2IsInstalledStartedConfiguredAndStopped()
        {
            var device = network.Cameras[1];
            var vapix = Device(device);
            var application = program.Resolve<IVmd2ApplicationService>();
            var configuration = program.Resolve<IVmd2ConfigurationService>();

            // Installing returns Ok only after the application is also running on the device, as
            // the next assertion shows.
            Assert.Equal(CameraApplicationStatus.Ok, await application.InstallAndStartAsync(vapix, CancellationToken.None));
            Assert.True(Application(device, "VideoMotionDetection").IsRunning);
            // A freshly installed VMD 2 reports a four-point include area and no exclude area.
            var installed = await configuration.GetConfigurationAsync(vapix, CancellationToken.None);
            Assert.Equal(4, installed.IncludeArea.Count());
            Assert.Empty(installed.ExcludeArea);

            // Built from the pairs of numbers, the include area is a triangle and the exclude area
            // a square around the centre.
            var include = Points(-0.5f, -0.5f, 0.5f, -0.5f, 0f, 0.8f);
            var exclude = Points(-0.1f, -0.1f, 0.1f, -0.1f, 0.1f, 0.1f, -0.1f, 0.1f);
            await configuration.UpdateConfigurationAsync(vapix, new Vmd2Configuration(include, exclude), CancellationToken.None);
            var read = await configuration.GetConfigurationAsync(vapix, CancellationToken.None);
            Assert.Equal(include, read.IncludeArea);
            Assert.Equal(exclude, read.ExcludeArea);

            Assert.Equal(CameraApplicationStatus.Ok, await application.StopAsync(vapix, CancellationToken.None));
            Assert.False(Application(device, "VideoMotionDetection").IsRunning);
        }

        [Fact]
        public async Task Vmd3IsInstalledStartedConfiguredAndStopped()
        {
            var device = network.Cameras[1];
            var vapix = Device(device);
            // The VMD 3 configuration service takes a VapixCamera rather than the VapixDevice that
            // the application service uses.
            var camera = new VapixCamera(device.Address, device.Port, device.AdminCredentials, 0, false, false);
            var application = program.Resolve<IVmd3ApplicationService>();
            var configuration = program.Resolve<IVmd3ConfigurationService>();

            Assert.Equal(CameraApplicationStatus.Ok, await application.InstallAndStartAsync(vapix, CancellationToken.None));
            Assert.True(Application(device, "VMD3").IsRunning);

            var include = Points(-0.9f, -0.9f, 0.9f, -0.9f, 0.9f, 0.9f, -0.9f, 0.9f);
            var exclude = Points(0f, 0f, 0.2f, 0f, 0.2f, 0.2f);
            await configuration.UpdateConfigurationAsync(camera,
                new Vmd3Configuration(include, new[] { exclude }, 1, 5, 5, 5, true), CancellationToken.None);
            var read = await configuration.GetConfigurationAsync(camera, CancellationToken.None);
            Assert.Equal(include, read.DetectionArea);
            // Assert.Single returns the one exclude area, so it can be compared with what was
            // written.
            Assert.Equal(exclude, Assert.Single(read.ExcludeAreas));

            Assert.Equal(CameraApplicationStatus.Ok, await application.StopAsync(vapix, CancellationToken.None));
            Assert.False(Application(device, "VMD3").IsRunning);
        }

        [Fact]
        public async Task AnInstalledApplicationIsStartedNotUploadedAgainAndRemoved()
        {
            var device = network.Cameras[1];
            // The application is already on the device at version 2.1.0 and is not running.
            device.SetApplication("VideoMotionDetection", "2.1.0", "all", false);
            var vapix = Device(device);
            var application = program.Resolve<IVmd2ApplicationService>();

            Assert.Equal(CameraApplicationStatus.Ok, await application.InstallAndStartAsync(vapix, CancellationToken.None));
            // The version is unchanged, so the existing application was started instead of a
            // package being uploaded over it.
            Assert.Equal("2.1.0", Application(device, "VideoMotionDetection").Version);
            Assert.True(Application(device, "VideoMotionDetection").IsRunning);

            Assert.Equal(CameraApplicationStatus.Ok, await application.UninstallAsync(vapix, CancellationToken.None));
            Assert.False(await application.IsApplicationInstalledAsync(vapix, CancellationToken.None));
            // Uninstalling an application that is already gone still returns Ok.
            Assert.Equal(CameraApplicationStatus.Ok, await application.UninstallAsync(vapix, CancellationToken.None));
        }

        [Fact]
        public async Task StoppingAnApplicationThatIsNotRunningIsAnErrorAndAWrongPasswordIsReported()
        {
            var device = network.Cameras[1];
            var application = program.Resolve<IVmd3ApplicationService>();

            // VMD3 was never installed or started here, so stopping it returns Error.
            Assert.Equal(CameraApplicationStatus.Error, await application.StopAsync(Device(device), CancellationToken.None));
            var wrong = new VapixDevice(device.Address, device.Port, new NetworkCredential(device.AdminCredentials.UserName, "wrong"));
            // Credentials the camera rejects give InvalidCredentials, and nothing gets installed.
            Assert.Equal(CameraApplicationStatus.InvalidCredentials, await application.InstallAndStartAsync(wrong, CancellationToken.None));
            Assert.DoesNotContain(device.Applications, a => a.Name == "VMD3");
        }

        [Fact]
        public async Task TheConfigurationOfAnApplicationThatIsNotInstalledCannotBeRead()
        {
            var vapix = Device(network.Cameras[1]);

            // ThrowsAnyAsync also accepts exceptions derived from VapixException.
            await Assert.ThrowsAnyAsync<VapixException>(() =>
                program.Resolve<IVmd2ConfigurationService>().GetConfigurationAsync(vapix, CancellationToken.None));
        }

        private static VapixDevice Device(StandInDevice device)
        {
            return new VapixDevice(device.Address, device.Port, device.AdminCredentials);
        }

        private static StandInApplication Application(StandInDevice device, string name)
        {
            return device.Applications.Single(application => application.Name == name);
        }

        /// <summary>
        /// Reads the numbers two at a time as x then y, so (-0.5, -0.5, 0.5, -0.5) gives two
        /// points. The count must be even, because an odd final number would be read together with
        /// an index one past the end.
        /// </summary>
        private static List<PointF> Points(params float[] coordinates)
        {
            var points = new List<PointF>();
            for (var i = 0; i < coordinates.Length; i += 2)
            {
                points.Add(new PointF(coordinates[i], coordinates[i + 1]));
            }

            return points;
        }
    }
}
