using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules.Actions.V1;
using Xunit;

namespace CameraCompanion.Tests.Storage
{
    /// <summary>
    /// The storage the setup wizard chooses for the chosen cameras (the storage setup service under the storage setup page,
    /// whose view model takes the view service and WPF types and so cannot load here), the share the camera tests, and
    /// both applied on the stand-in camera.
    /// </summary>
    public class StorageSetupTests
    {
        [Fact]
        public async Task AnSDCardAndAShareAreChosenAndAppliedOnTheCamera()
        {
            // The usings are disposed in reverse order, so the program is disposed before the
            // network it talks to.
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var wizardCamera = WizardCamera(camera, camera.AdminCredentials);

                // The service takes a list of cameras and returns one result for each; Single
                // unwraps that result and fails the test if the count is not exactly one.
                var chosen = (await program.Resolve<IStorageSetupService>().RetrieveAndDetermineStorageSetupAsync(new[] { wizardCamera }, CancellationToken.None)).Single();

                // Nothing records on the camera yet, so the setup is not installed and the SD card
                // is picked as the storage to use.
                Assert.False(chosen.IsAlreadyInstalled);
                Assert.True(chosen.IsStorageToUseSDCard);
                Assert.Equal("SD_DISK", chosen.StorageToUse.Id);

                // The NAS accepts the share "Recordings" with user "camera" and password
                // "camerapass"; the last test changes only the user and gets a mount error.
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "camerapass");
                // The share is tested through the chosen setup before it is assigned, so
                // ShareToInstall is set only after an Ok result.
                Assert.Equal(NetworkShareStatus.Ok, await program.Resolve<INetworkShareTester>().TestShareAsync(share, chosen));
                chosen.ShareToInstall = share;

                // ToVapixDevice turns the wizard's setup into the device the prepare service acts
                // on; both prepare calls reuse it, the SD card first, then the share.
                var device = chosen.ToVapixDevice();
                var prepare = program.Resolve<IPrepareStorageService>();
                await prepare.PrepareSDCardsAsync(device, new[] { chosen.StorageToUse });
                await prepare.PrepareNewNetworkShareAsync(device, chosen.ShareToInstall);

                // Preparing the SD card leaves it mounted and formatted as ext4, and sets the
                // camera's Storage.S0 cleanup policy to fifo.
                Assert.Equal("mounted", camera.Disks.Single(disk => disk.Id == "SD_DISK").Status);
                Assert.Equal("ext4", camera.Disks.Single(disk => disk.Id == "SD_DISK").FileSystem);
                Assert.Equal("fifo", camera.GetParameter("Storage.S0.CleanupPolicyActive"));
                // The mounted share appears both as a disk with id NetworkShare and as the one
                // bound camera share, named Recordings.
                Assert.Equal("mounted", camera.Disks.Single(disk => disk.Id == "NetworkShare").Status);
                Assert.Equal("Recordings", camera.CameraShares.Single(s => s.IsBound).Share);
            }
        }

        [Fact]
        public async Task ACameraThatRecordsAlreadyKeepsItsStorage()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var wizardCamera = WizardCamera(camera, camera.AdminCredentials);
                // The recording service takes its own VapixCamera built from the same address,
                // port and credentials; the zero and the two false values are passed as they
                // stand.
                var vapixCamera = new VapixCamera(camera.Address, camera.Port, camera.AdminCredentials, 0, false, false);
                // A continuous schedule on SD_DISK is written to the camera as an action rule, and
                // that rule makes the camera count as already recording.
                await program.Resolve<IScheduledRecordingService>().SetScheduledRecordConfigurationAsync(vapixCamera,
                    new ScheduledRecordConfiguration(RecordingType.Continuous, "SD_DISK", true, "Quality", null, 0, 0), null, true);

                // Single also proves that exactly one rule was added, and the template check
                // proves that it records to local storage.
                var rule = camera.ActionRules.Single();
                Assert.Equal(RecordToLocalStorage.TemplateId, (string)rule.Element("Action").Attribute("Template"));

                var chosen = (await program.Resolve<IStorageSetupService>().RetrieveAndDetermineStorageSetupAsync(new[] { wizardCamera }, CancellationToken.None)).Single();

                // An already installed camera gets an empty disk list and no storage to use, so
                // the wizard leaves its storage as it is.
                Assert.True(chosen.IsAlreadyInstalled);
                Assert.Empty(chosen.Disks);
                Assert.Null(chosen.StorageToUse);
            }
        }

        [Fact]
        public async Task ACameraWithoutAnSDCardNeedsANetworkShare()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100001");
                var wizardCamera = WizardCamera(camera, camera.AdminCredentials);

                var chosen = (await program.Resolve<IStorageSetupService>().RetrieveAndDetermineStorageSetupAsync(new[] { wizardCamera }, CancellationToken.None)).Single();

                // With no SD card and no share, the camera needs storage and needs a NAS, and
                // nothing is chosen yet.
                Assert.True(chosen.CameraNeedsStorage);
                Assert.True(chosen.CameraNeedsNas);
                Assert.Null(chosen.StorageToUse);
            }
        }

        [Fact]
        public async Task AMountedShareOfACameraWithoutAnSDCardIsUsedAndAnUnmountedOneIsNot()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100001");
                var wizardCamera = WizardCamera(camera, camera.AdminCredentials);
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "camerapass");
                // The share is mounted on the camera before the setup is read, so the service
                // finds it already there.
                await program.Resolve<IPrepareStorageService>().PrepareNewNetworkShareAsync(wizardCamera.ToVapixDevice(), share);
                var setup = program.Resolve<IStorageSetupService>();

                // The setup service is resolved once and called twice, so the second call runs on
                // the same service after the disk changes.
                var chosen = (await setup.RetrieveAndDetermineStorageSetupAsync(new[] { wizardCamera }, CancellationToken.None)).Single();

                Assert.True(chosen.IsStorageToUseNetworkShare);
                Assert.False(chosen.CameraNeedsNas);
                Assert.Equal(@"\\" + network.Nas.Address + @"\Recordings", chosen.NetworkSharePath);

                camera.SetDisk("NetworkShare", "unmounted", "cifs");
                chosen = (await setup.RetrieveAndDetermineStorageSetupAsync(new[] { WizardCamera(camera, camera.AdminCredentials) }, CancellationToken.None)).Single();

                // An unmounted share is not used, so no storage is chosen and the camera again
                // needs a NAS.
                Assert.Null(chosen.StorageToUse);
                Assert.True(chosen.CameraNeedsNas);
            }
        }

        [Fact]
        public async Task ACameraThatRefusesTheCredentialsIsALiveViewCamera()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var wizardCamera = WizardCamera(camera, new NetworkCredential("root", "wrong"));

                var chosen = (await program.Resolve<IStorageSetupService>().RetrieveAndDetermineStorageSetupAsync(new[] { wizardCamera }, CancellationToken.None)).Single();

                // A camera whose storage cannot be read gets no storage and is not asked for a
                // NAS, which leaves it as a live view camera.
                Assert.Null(chosen.StorageToUse);
                Assert.False(chosen.CameraNeedsNas);
            }
        }

        [Fact]
        public async Task AShareUserTheNasDoesNotHaveFailsTheTest()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "nobody", "camerapass");

                // The failed mount comes back as MountError rather than as an exception; here the
                // tester takes the WizardCamera itself instead of a chosen setup.
                Assert.Equal(NetworkShareStatus.MountError,
                    await program.Resolve<INetworkShareTester>().TestShareAsync(share, WizardCamera(camera, camera.AdminCredentials)));
            }
        }

        /// <summary>
        /// The model is passed as the first argument and again after the zero, and the address is
        /// passed twice; the other flags and the zero are passed as they stand.
        /// </summary>
        private static WizardCamera WizardCamera(StandInDevice camera, NetworkCredential credentials)
        {
            return new WizardCamera(camera.Model, camera.Address, camera.Port, camera.SerialNumber, credentials, 0, camera.Model,
                false, false, false, camera.Firmware, camera.Address, false);
        }
    }
}
