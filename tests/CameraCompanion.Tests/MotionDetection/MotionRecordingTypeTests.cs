/*
 * Checks the motion recording type service on the second camera of a StandInNetwork added to the
 * program's site. A scheduled recording set to VideoMotion decides the type even when the camera
 * supports another. Without such a rule, the type follows the camera's parameters: embedded
 * development version 3.0 gives Vmd3 and 2.0 gives Vmd2. With no version, a PIR sensitivity gives
 * PirMotion, and VideoMotion is given otherwise. The current type is read from the installed
 * applications instead, and it changes from Vmd2 to Vmd3 once a VMD3 application is installed.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Xunit;

namespace CameraCompanion.Tests.MotionDetection
{
    /// <summary>
    /// Which motion detection the VMD dialog displayer opens for a camera (VmdDialogDisplayer takes the view service's
    /// progress dialog, so the service under it is tested): the event of the camera's motion recording rule, else what the
    /// camera supports (VMD 3, VMD 2, the PIR sensor, video motion), or for the current type, the installed applications.
    /// </summary>
    public sealed class MotionRecordingTypeTests : System.IDisposable
    {
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;

        public MotionRecordingTypeTests()
        {
            program = new StandInProgram(network);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task TheMotionRulesEventDecidesOverWhatTheCameraSupports()
        {
            var device = network.Cameras[1];
            var camera = program.AddToSite(device);
            // The scheduled recording service takes a VapixCamera, built at the device's address
            // with its administrator credentials.
            var vapixCamera = new VapixCamera(device.Address, device.Port, device.AdminCredentials, 0, false, false);
            // Writes a motion recording rule of type VideoMotion to SD_DISK with profile ACC_High,
            // so the camera holds a rule whose event the type service reads.
            await program.Resolve<IScheduledRecordingService>().SetScheduledRecordConfigurationAsync(vapixCamera,
                new ScheduledRecordConfiguration(RecordingType.VideoMotion, "SD_DISK", true, "ACC_High", null, 0, 0), null, true);

            var type = await program.Resolve<IMotionRecordingTypeService>().GetVideoMotionRecordingTypeAsync(camera, CancellationToken.None);

            Assert.Equal(RecordingType.VideoMotion, type);
        }

        [Theory]
        [InlineData("3.0", "yes", RecordingType.Vmd3)]
        [InlineData("2.0", "yes", RecordingType.Vmd2)]
        [InlineData("", "yes", RecordingType.PirMotion)]
        [InlineData("", "", RecordingType.VideoMotion)]
        public async Task WithoutAMotionRuleTheTypeIsWhatTheCameraSupports(string embeddedVersion, string pirSensitivity, RecordingType expected)
        {
            var device = network.Cameras[1];
            device.SetParameter("Properties.EmbeddedDevelopment.Version", embeddedVersion);
            // The theory's "yes" becomes a sensitivity of 50, and any other value becomes an empty
            // sensitivity.
            device.SetParameter("PIRSensor.Sensitivity", pirSensitivity == "yes" ? "50" : "");
            var camera = program.AddToSite(device);

            var type = await program.Resolve<IMotionRecordingTypeService>().GetVideoMotionRecordingTypeAsync(camera, CancellationToken.None);

            Assert.Equal(expected, type);
        }

        [Fact]
        public async Task WithoutAMotionRuleTheCurrentTypeIsTheInstalledApplications()
        {
            var device = network.Cameras[1];
            var camera = program.AddToSite(device);
            var service = program.Resolve<IMotionRecordingTypeService>();
            // Before any application is installed, the camera's applications give Vmd2.
            Assert.Equal(RecordingType.Vmd2, await service.GetCurrentVideoMotionRecordingTypeAsync(camera, CancellationToken.None));

            // Installing VMD3 changes the next answer without adding the camera again, so the
            // service reads the applications on each call.
            device.SetApplication("VMD3", "3.1.1", "all", true);

            Assert.Equal(RecordingType.Vmd3, await service.GetCurrentVideoMotionRecordingTypeAsync(camera, CancellationToken.None));
        }
    }
}
