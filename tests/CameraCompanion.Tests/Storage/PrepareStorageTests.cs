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
    /// A camera's SD card and a network share made ready for recordings by the program's storage services, on the stand-in
    /// camera with an SD card and the stand-in NAS.
    /// </summary>
    public class PrepareStorageTests
    {
        [Fact]
        public async Task SDCardAndShareAreAppliedOnTheCamera()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                var storage = program.Resolve<IStorageService>();
                var prepare = program.Resolve<IPrepareStorageService>();

                var sdCards = (await storage.GetConfigurableDisksAsync(device, CancellationToken.None)).Where(disk => disk.IsSDCard).ToList();
                var prepared = await prepare.PrepareSDCardsAsync(device, sdCards);

                Assert.Equal(DiskConnectionStatus.Mounted, prepared.Single().Status);
                Assert.Equal(DiskFileSystem.Ext4, prepared.Single().FileSystem);
                Assert.Equal("ext4", camera.Disks.Single(disk => disk.Id == "SD_DISK").FileSystem);
                Assert.Equal("fifo", camera.GetParameter("Storage.S0.CleanupPolicyActive"));
                Assert.Equal("6993", camera.GetParameter("Storage.S0.CleanupMaxAge"));

                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "camerapass");
                var shareDisk = await prepare.PrepareNewNetworkShareAsync(device, share);

                Assert.True(shareDisk.IsNetworkShare);
                Assert.Equal(DiskConnectionStatus.Mounted, shareDisk.Status);
                var bound = camera.CameraShares.Single(s => s.IsBound);
                Assert.Equal(@"\\" + network.Nas.Address + @"\Recordings", @"\\" + bound.Address + @"\" + bound.Share);
                Assert.Equal("14", camera.GetParameter("Storage." + shareDisk.Group + ".CleanupMaxAge"));
            }
        }

        [Fact]
        public async Task AShareTheNasRefusesIsNotLeftBound()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "wrong");

                await Assert.ThrowsAsync<PrepareStorageException>(() => program.Resolve<IPrepareStorageService>().PrepareNewNetworkShareAsync(device, share));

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
                var other = new Disk("SD_DISK_2", "SD card", "S1", DiskConnectionStatus.Unmounted, DiskFileSystem.Fat32, 0, 0, false, false, false);

                await Assert.ThrowsAsync<PrepareStorageException>(() => program.Resolve<IPrepareStorageService>().PrepareSDCardsAsync(device, new[] { other }));

                Assert.Equal("fat32", camera.Disks.Single().FileSystem);
            }
        }

        [Fact]
        public async Task TheCameraTestsTheShareOnTheNas()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                var storage = program.Resolve<IStorageService>();

                Assert.Equal(Telvonex.Vapix.Shares.NetworkShareTestResult.Ok, await storage.TestNetworkShareAsync(device,
                    new NetworkShareInfo("Public", network.Nas.Address, "Public", "camera", "camerapass"), CancellationToken.None));
                Assert.Equal(Telvonex.Vapix.Shares.NetworkShareTestResult.MountError, await storage.TestNetworkShareAsync(device,
                    new NetworkShareInfo("Missing", network.Nas.Address, "Missing", "camera", "camerapass"), CancellationToken.None));
                Assert.Equal(Telvonex.Vapix.Shares.NetworkShareTestResult.ContactError, await storage.TestNetworkShareAsync(device,
                    new NetworkShareInfo("Public", "127.0.0.254", "Public", "camera", "camerapass"), CancellationToken.None));
            }
        }
    }
}
