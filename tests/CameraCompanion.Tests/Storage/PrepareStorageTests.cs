/*
 * Checks how IPrepareStorageService and IStorageService fail on a camera in a StandInNetwork. The
 * cases are preparing a share the NAS refuses, preparing an SD card the camera does not have, and
 * the camera's test of a share it cannot mount or reach. Each test inspects the camera's state or
 * the test result after the failure.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;
using Xunit;

namespace CameraCompanion.Tests.Storage
{
    /// <summary>
    /// The error paths of making a camera's SD card and network share ready for recordings, and of the camera's test of a
    /// share, on the stand-in camera with an SD card and the stand-in NAS.
    /// </summary>
    public class PrepareStorageTests
    {
        [Fact]
        public async Task AShareTheNasRefusesIsNotLeftBound()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                // A wrong password for the share's user, so the NAS refuses the camera.
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "wrong");

                await Assert.ThrowsAsync<PrepareStorageException>(() => program.Resolve<IPrepareStorageService>().PrepareNewNetworkShareAsync(device, share));

                // After the exception the camera has no bound share and no disk with the network
                // share's id, so a failed preparation leaves neither behind.
                Assert.DoesNotContain(camera.CameraShares, s => s.IsBound);
                Assert.DoesNotContain(camera.Disks, disk => disk.Id == Disk.NetworkShareId);
            }
        }

        [Fact]
        public async Task ASDCardTheCameraDoesNotHaveIsRefused()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                // A disk the camera does not have; the camera's own SD card is not in the list
                // passed.
                var other = new Disk("SD_DISK_2", "SD card", "S1", DiskConnectionStatus.Unmounted, DiskFileSystem.Fat32, 0, 0, false, false, false);

                await Assert.ThrowsAsync<PrepareStorageException>(() => program.Resolve<IPrepareStorageService>().PrepareSDCardsAsync(device, new[] { other }));

                // The camera's only disk keeps its FAT32 file system, so refusing the unknown card
                // changed none of the camera's disks.
                Assert.Equal("fat32", camera.Disks.Single().FileSystem);
            }
        }

        [Fact]
        public async Task AShareTheCameraCannotReachOrMountFailsTheTest()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                var storage = program.Resolve<IStorageService>();

                // The NAS answers but has no share named Missing, so the camera reports a mount
                // error; at an address where nothing answers it reports a contact error instead.
                Assert.Equal(Telvonex.Vapix.Shares.NetworkShareTestResult.MountError, await storage.TestNetworkShareAsync(device,
                    new NetworkShareInfo("Missing", network.Nas.Address, "Missing", "camera", "camerapass"), CancellationToken.None));
                Assert.Equal(Telvonex.Vapix.Shares.NetworkShareTestResult.ContactError, await storage.TestNetworkShareAsync(device,
                    new NetworkShareInfo("Public", "127.0.0.254", "Public", "camera", "camerapass"), CancellationToken.None));
            }
        }
    }
}
