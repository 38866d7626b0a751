using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.MotionDetection
{
    /// <summary>
    /// VMD 1, the camera's own motion windows (param.cgi groups Motion.M&lt;n&gt;), under the motion detection dialog (whose
    /// view models hold WPF rectangles and points and so cannot load here): the include and exclude windows and the
    /// sensitivity set on the stand-in camera and read back.
    /// </summary>
    public sealed class Vmd1Tests : System.IDisposable
    {
        /// <summary>
        /// Started per test instance, so parameters written by one test are never seen by another.
        /// </summary>
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;

        public Vmd1Tests()
        {
            program = new StandInProgram(network);
        }

        public void Dispose()
        {
            // The program is disposed first and the network it was built on last, the reverse of
            // the order they were created in.
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task AWindowSetOnTheCameraIsReadBack()
        {
            var device = network.Cameras[1];
            var camera = program.AddToSite(device);
            var service = program.Resolve<IMotionDetectionService>();

            // The Rectangle arguments are x, y, width and height, so the include window spans 1000
            // to 6000 across and 2000 to 6000 down.
            await service.SetVmdConfigurationAsync(camera,
                new Vmd1Configuration(new Rectangle(1000, 2000, 5000, 4000), new Rectangle(3000, 3000, 1000, 1000), MotionDetectionSensitivity.High),
                CancellationToken.None);

            // The include window goes to group M0 and the exclude window to M1.
            Assert.Equal("ACC_Window", device.GetParameter("Motion.M0.Name"));
            Assert.Equal("include", device.GetParameter("Motion.M0.WindowType"));
            // The camera stores edges rather than a width: Right is 1000 + 5000 = 6000.
            Assert.Equal("6000", device.GetParameter("Motion.M0.Right"));
            Assert.Equal("exclude", device.GetParameter("Motion.M1.WindowType"));
            var read = await service.GetVmdConfigurationAsync(camera, CancellationToken.None);
            Assert.Equal(new Rectangle(1000, 2000, 5000, 4000), read.IncludeWindow);
            Assert.Equal(new Rectangle(3000, 3000, 1000, 1000), read.ExcludeWindow);
            Assert.Equal(MotionDetectionSensitivity.High, read.Sensitivity);
        }

        [Fact]
        public async Task ACameraWithoutWindowsReadsTheDefaultWindowAndNoExcludeWindow()
        {
            var camera = program.AddToSite(network.Cameras[1]);

            var read = await program.Resolve<IMotionDetectionService>().GetVmdConfigurationAsync(camera, CancellationToken.None);

            // With no window on the camera, the read returns this default, whose edges run from
            // 100 to 9899. It reports no exclude window and Medium sensitivity.
            Assert.Equal(Rectangle.FromLTRB(100, 100, 9899, 9899), read.IncludeWindow);
            Assert.Equal(Rectangle.Empty, read.ExcludeWindow);
            Assert.Equal(MotionDetectionSensitivity.Medium, read.Sensitivity);
        }

        [Fact]
        public async Task AnEmptyExcludeWindowRemovesTheCamerasAndTheIncludeWindowIsChangedInPlace()
        {
            var device = network.Cameras[1];
            var camera = program.AddToSite(device);
            var service = program.Resolve<IMotionDetectionService>();
            // This first write creates both groups, so M1 exists before the second write removes
            // it.
            await service.SetVmdConfigurationAsync(camera,
                new Vmd1Configuration(new Rectangle(0, 0, 9999, 9999), new Rectangle(3000, 3000, 1000, 1000), MotionDetectionSensitivity.Low),
                CancellationToken.None);

            await service.SetVmdConfigurationAsync(camera,
                new Vmd1Configuration(new Rectangle(500, 500, 2000, 2000), Rectangle.Empty, MotionDetectionSensitivity.VeryHigh),
                CancellationToken.None);

            // The empty exclude window deletes group M1 entirely. M0 is rewritten rather than
            // recreated: its Bottom becomes 500 + 2000 = 2500.
            Assert.Null(device.GetParameter("Motion.M1.Name"));
            Assert.Equal("2500", device.GetParameter("Motion.M0.Bottom"));
            var read = await service.GetVmdConfigurationAsync(camera, CancellationToken.None);
            Assert.Equal(Rectangle.Empty, read.ExcludeWindow);
            Assert.Equal(MotionDetectionSensitivity.VeryHigh, read.Sensitivity);
        }

        [Fact]
        public async Task AWindowWithValuesOfNoLevelIsCustomAndKeepsThemWhenWrittenBack()
        {
            var device = network.Cameras[1];
            var camera = program.AddToSite(device);
            var service = program.Resolve<IMotionDetectionService>();
            await service.SetVmdConfigurationAsync(camera,
                new Vmd1Configuration(new Rectangle(0, 0, 9999, 9999), Rectangle.Empty, MotionDetectionSensitivity.Medium), CancellationToken.None);
            // A value written directly on the device that no sensitivity level produces, so the
            // read cannot map it to a named level.
            device.SetParameter("Motion.M0.ObjectSize", "33");

            var read = await service.GetVmdConfigurationAsync(camera, CancellationToken.None);
            Assert.Equal(MotionDetectionSensitivity.Custom, read.Sensitivity);
            // Writing Custom back changes only the window: ObjectSize stays 33, and Right becomes
            // 10 + 100 = 110.
            await service.SetVmdConfigurationAsync(camera,
                new Vmd1Configuration(new Rectangle(10, 10, 100, 100), Rectangle.Empty, read.Sensitivity), CancellationToken.None);

            Assert.Equal("33", device.GetParameter("Motion.M0.ObjectSize"));
            Assert.Equal("110", device.GetParameter("Motion.M0.Right"));
        }

        [Fact]
        public async Task TheDefaultWindowIsAddedOnceAndFoundAfterwards()
        {
            var device = network.Cameras[1];
            var camera = program.AddToSite(device).ToVapixCamera(false, false);
            var service = program.Resolve<IMotionDetectionService>();

            // The first call creates the window as group M0 with id "0". The second call finds
            // that window instead of adding M1, which the assertion on M1's Name checks.
            var added = await service.GetOrAddDefaultMotionDetectionWindowAsync(camera, CancellationToken.None);
            var again = await service.GetOrAddDefaultMotionDetectionWindowAsync(camera, CancellationToken.None);

            Assert.Equal("0", added.Id);
            Assert.Equal(added.Id, again.Id);
            Assert.Null(device.GetParameter("Motion.M1.Name"));
            Assert.Equal("ACC_Window", (await service.GetDefaultMotionDetectionWindowAsync(camera, CancellationToken.None)).Name);
        }

        [Fact]
        public async Task EachVideoSourceOfADualSensorCameraHasAWindowOfItsOwn()
        {
            var device = network.Cameras[2];
            // The same device is added twice, once for each video source index.
            var first = program.AddToSite(device, 0);
            var second = program.AddToSite(device, 1);
            var service = program.Resolve<IMotionDetectionService>();

            // The second source is written first, so its window takes M0 with ImageSource 1. The
            // first source's window follows in M1, and each name ends in the source index plus
            // one.
            await service.SetVmdConfigurationAsync(second,
                new Vmd1Configuration(new Rectangle(100, 100, 1000, 1000), Rectangle.Empty, MotionDetectionSensitivity.Low), CancellationToken.None);
            await service.SetVmdConfigurationAsync(first,
                new Vmd1Configuration(new Rectangle(200, 200, 3000, 3000), Rectangle.Empty, MotionDetectionSensitivity.High), CancellationToken.None);

            Assert.Equal("ACC_Window2", device.GetParameter("Motion.M0.Name"));
            Assert.Equal("1", device.GetParameter("Motion.M0.ImageSource"));
            Assert.Equal("ACC_Window1", device.GetParameter("Motion.M1.Name"));
            Assert.Equal("0", device.GetParameter("Motion.M1.ImageSource"));
            // Each read picks the window of its own video source, whatever order the groups are
            // in.
            Assert.Equal(new Rectangle(100, 100, 1000, 1000), (await service.GetVmdConfigurationAsync(second, CancellationToken.None)).IncludeWindow);
            Assert.Equal(MotionDetectionSensitivity.High, (await service.GetVmdConfigurationAsync(first, CancellationToken.None)).Sensitivity);
        }
    }
}
