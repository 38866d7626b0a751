using System;
using System.IO;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Components.Snapshot;
using CameraCompanion.Tests.Devices;
using Common.Settings;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.LiveViewWorkspace
{
    /// <summary>
    /// The file a snapshot of the live video is saved to: in the snapshot folder of the settings, named after the camera and
    /// the time it is taken. (The live view's snapshot renders the video element and encodes it as JPEG with WPF, which the
    /// test host cannot load; the file name and folder are the program's part checked here.)
    /// </summary>
    public sealed class SnapshotFileTests : IDisposable
    {
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        /// <summary>
        /// A snapshot folder apart from the program's, deleted in Dispose because the namer creates
        /// it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-snapshots-" + Guid.NewGuid().ToString("N"));

        public SnapshotFileTests()
        {
            program = new StandInProgram(network);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ASnapshotOfACameraIsNamedAfterTheCameraAndTheTimeInTheSnapshotFolder()
        {
            Camera camera = program.AddToSite(network.Cameras[0]);
            program.Resolve<ISettingsService>().WriteSetting(program.Resolve<ISnapshotDirectorySetting>(), folder);

            // A fixed time makes the name's time part known. Only the year and hour are checked,
            // not the exact format.
            string path = program.Resolve<ISnapshotFileNamer>().CreateSnapshotFilePath(camera.Name, new DateTime(2026, 12, 10, 21, 5, 7));

            // The namer creates the snapshot folder when it is missing.
            Assert.True(Directory.Exists(folder));
            Assert.Equal(folder, Path.GetDirectoryName(path));
            Assert.StartsWith(camera.Name + "_", Path.GetFileName(path));
            Assert.Contains("2026", Path.GetFileName(path));
            Assert.Contains("21", Path.GetFileName(path));
            Assert.EndsWith(".jpg", path);
        }

        [Fact]
        public void ACameraNameThatIsNoFileNameAndAFolderWithWildcardsStillMakeAPathInTheFolder()
        {
            // Wildcards at the end of the folder setting are dropped, and the path lands in the
            // folder itself.
            program.Resolve<ISettingsService>().WriteSetting(program.Resolve<ISnapshotDirectorySetting>(), folder + "*?");

            // The slash is not allowed in a file name and becomes a hyphen.
            string path = program.Resolve<ISnapshotFileNamer>().CreateSnapshotFilePath("Door/Yard");

            Assert.Equal(folder, Path.GetDirectoryName(path));
            Assert.StartsWith("Door-Yard_", Path.GetFileName(path));
            // A name of only whitespace throws rather than making a file name.
            Assert.Throws<ArgumentException>(() => program.Resolve<ISnapshotFileNamer>().CreateSnapshotFilePath(" "));
        }
    }
}
