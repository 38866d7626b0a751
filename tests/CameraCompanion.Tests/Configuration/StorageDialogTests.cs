using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Configuration.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Private.Cameras.Private.Storage;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Properties;
using CameraCompanion.Tests.Devices;
using CameraCompanion.Tests.Storage;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    /// <summary>
    /// The storage dialog of a camera's card (its view models load WPF types, so the services under them are driven here):
    /// the storages read from the stand-in camera, an SD card or a network share chosen with the age after which the camera
    /// removes recordings.
    /// </summary>
    public class StorageDialogTests
    {
        [Fact]
        public async Task AShareChosenWithACleanUpAgeIsOnTheCameraAndReadBackWithItsShare()
        {
            using (var network = StandInNetwork.Start(StandInProgram.DevicesOfTheirOwn()))
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[2];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "camerapass");

                // Sets a network share storage with a clean-up age of 30. Nothing is read back
                // until the observer has been told the new configuration.
                await service.SetNetworkShareStorageConfigurationAsync(new StorageConfiguration(share, true) { CleanUpMaxAgeForDisk = 30 }, camera);

                // The camera's parameter name depends on the group of the disk whose id is
                // NetworkShare, so the name is built from that group rather than written out.
                var disk = device.Disks.Single(d => d.Id == "NetworkShare");
                Assert.Equal("30", device.GetParameter("Storage." + disk.Group + ".CleanupMaxAge"));
                var selected = observer.Last.SelectedStorageConfiguration;
                Assert.Equal(StorageStatus.NetworkShare, observer.Last.StorageStatus);
                // The share's path comes back in UNC form, as two backslashes, the NAS address and
                // the share name.
                Assert.Equal(@"\\" + network.Nas.Address + @"\Recordings", selected.Path);
                Assert.Equal("camera", selected.NetworkShare.UserName);
                Assert.True(selected.IsAutoConfigurable);
                Assert.Equal(30, selected.CleanUpMaxAgeForDisk);
            }
        }

        [Fact]
        public async Task TheSDCardTheCameraRecordsToIsOfferedAndMadeReadyWhenChosen()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);
                // Repairs the camera's configuration before the storages are read; after this the
                // SD card lists this camera as the one recording to it.
                await service.RepairConfigurationErrorAsync(camera);

                var storages = await program.Resolve<IStorageConfigurationRetriever>().GetStorageConfigurationsAsync(camera);
                var sdCard = storages.Single(storage => storage.Key.IsSDCard);
                Assert.Equal(camera.Id, sdCard.Value.Single().Id);
                // The associations are cleared and then refilled with only this camera on the SD
                // card's disk. The chosen map therefore pairs that storage with exactly this
                // camera.
                var associations = program.Resolve<ICameraToDiskAssociationsManager>();
                associations.Clear();
                associations.Associate(camera.Id, sdCard.Key.DiskId);
                var chosen = new Dictionary<StorageConfiguration, IReadOnlyCollection<CameraId>>
                {
                    { sdCard.Key, associations.GetAssociatedCameraIds(sdCard.Key.DiskId) }
                };

                // The age is set on the same StorageConfiguration object that is already the key
                // in the map, so the call below sees 7.
                sdCard.Key.CleanUpMaxAgeForDisk = 7;

                await service.SetSDCardStorageConfigurationsAsync(chosen);

                // Choosing the SD card leaves its disk mounted, and the clean-up age lands in the
                // camera's S0 storage group.
                Assert.Equal("mounted", device.Disks.Single(d => d.Id == "SD_DISK").Status);
                Assert.Equal("7", device.GetParameter("Storage.S0.CleanupMaxAge"));
                Assert.Equal(StorageStatus.SDCard, observer.Last.StorageStatus);
                Assert.Equal(7, observer.Last.SelectedStorageConfiguration.CleanUpMaxAgeForDisk);
                var known = program.Resolve<ICameraConfigurationAdapterService>().GetCameraConfigurations(device.SerialNumber);
                Assert.Equal(StorageStatus.SDCard, known.Single().StorageStatus);
                Assert.Empty(program.Resolve<ICameraConfigurationAdapterService>().GetCameraConfigurations(network.Cameras[0].SerialNumber));
            }
        }

        [Fact]
        public async Task ACameraIsListedOnTheStorageItsMotionRuleRecordsTo()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                await service.RepairConfigurationErrorAsync(camera);
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "camerapass");

                // Passes false where the first test passed true.
                await service.SetNetworkShareStorageConfigurationAsync(new StorageConfiguration(share, false), camera);

                var storages = await program.Resolve<IStorageConfigurationRetriever>().GetStorageConfigurationsAsync(camera);
                // Once the motion rule records to the share, the camera is listed under the share
                // and under the SD card no longer.
                Assert.Empty(storages.Single(storage => storage.Key.IsSDCard).Value);
                var networkShare = storages.Single(storage => storage.Key.IsNetworkShare);
                Assert.Equal(camera.Id, networkShare.Value.Single().Id);
                Assert.Equal(@"\\" + network.Nas.Address + @"\Recordings", networkShare.Key.Path);
            }
        }

        [Fact]
        public async Task AWorkingSDCardIsToldOkAndOneNotInExt4IsToldItsFileSystemIsWrong()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                // Each SetDisk call changes the disk's status and file system on the device; the
                // view model is then rebuilt so that it reads the new state.
                device.SetDisk("SD_DISK", "mounted", "ext4");

                var working = await SDCardOfTheDialog(program, camera);

                Assert.Equal(Resources.StorageDialogViewModel_DiskStatusOk, working.StatusText);
                Assert.False(working.ShowStatusAsLink);

                device.SetDisk("SD_DISK", "mounted", "fat32");
                var fat32 = await SDCardOfTheDialog(program, camera);

                // A mounted card in fat32 gets the wrong file system text, shown as a link, while
                // ext4 gets the plain OK text.
                Assert.Equal(Resources.StorageDialogViewModel_StatusDiskWrongFileSystem, fat32.StatusText);
                Assert.True(fat32.ShowStatusAsLink);
            }
        }

        [Fact]
        public void CamerasOfADeviceSwapTheirSDCardsAndACameraPutInAnEmptySlotLeavesItsCard()
        {
            var associations = new CameraToDiskAssociationsManager();
            var first = new CameraId(Guid.NewGuid());
            var second = new CameraId(Guid.NewGuid());
            var third = new CameraId(Guid.NewGuid());
            associations.Associate(first, "SD_DISK");
            associations.Associate(second, "SD_DISK_2");
            associations.Associate(third, "SD_DISK_2");

            // Switch swaps the two cameras' disks. The first camera moves from SD_DISK to
            // SD_DISK_2 and the second from SD_DISK_2 to SD_DISK, while the third stays on
            // SD_DISK_2.
            associations.Switch(first, second);

            Assert.Equal("SD_DISK_2", associations.GetAssociatedDisk(first));
            Assert.Equal(new[] { second }, associations.GetAssociatedCameraIds("SD_DISK"));
            // For the third camera on SD_DISK_2, the cameras on the other disk are just the second
            // one.
            Assert.Equal(new[] { second }, associations.GetCamerasAssociatedWithOtherDisk(third));

            // The slot has no switchable cameras. Associating the third camera with SD_DISK moves
            // it there, which leaves only the first camera on SD_DISK_2.
            new EmptySDCardSlotViewModel(new ISwitchableCameraViewModel[0], "SD_DISK", associations).AssociateCamera(third);

            // OrderBy with a bool key puts false before true, so the third camera sorts last and
            // the check does not depend on the order the manager returns.
            Assert.Equal(new[] { second, third }, associations.GetAssociatedCameraIds("SD_DISK").OrderBy(id => id == third));
            Assert.Equal(new[] { first }, associations.GetAssociatedCameraIds("SD_DISK_2"));
        }

        /// <summary>
        /// A negative offset puts the oldest recording in the past. For example, minus 5 times 3600
        /// seconds is five hours ago and is expected as the hours text with 5. An hour in the
        /// future is expected as the no-answer text.
        /// </summary>
        [Theory]
        [InlineData(-3 * 24 * 3600, "OldestRecordingHelper_Days", 3)]
        [InlineData(-5 * 3600, "OldestRecordingHelper_Hours", 5)]
        [InlineData(-10 * 60, "OldestRecordingHelper_Minutes", 10)]
        [InlineData(-30, "OldestRecordingHelper_Seconds", 30)]
        [InlineData(3600, "OldestRecordingHelper_NoAnswer", 0)]
        public void TheOldestRecordingIsToldInTheLargestUnitThatCountsTwoOrMore(int secondsFromNow, string text, int count)
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var helper = program.Resolve<IOldestRecordingHelper>();

                var told = helper.GetOldestRecordingString(DateTime.UtcNow.AddSeconds(secondsFromNow));

                // The expected text is the named resource formatted with the count in the current
                // culture, so the test holds in any UI language.
                Assert.Equal(string.Format(CultureInfo.CurrentCulture, Resources.ResourceManager.GetString(text, Resources.Culture), count), told);
                // A null time also gives the no-answer text.
                Assert.Equal(Resources.OldestRecordingHelper_NoAnswer, helper.GetOldestRecordingString(null));
            }
        }

        private static async Task<ISDCardControlViewModel> SDCardOfTheDialog(StandInProgram program, Camera camera)
        {
            var storages = await program.Resolve<IStorageConfigurationRetriever>().GetStorageConfigurationsAsync(camera);
            var sdCard = storages.Single(storage => storage.Key.IsSDCard);
            // The factory gets the SD card storage, this camera, the cameras on that card, a flag,
            // a label and a command that does nothing.
            return program.Resolve<Func<SDCardViewModelParameters, ISDCardControlViewModel>>()(
                new SDCardViewModelParameters(sdCard.Key, new[] { camera }, sdCard.Value, true, "SD card", new Telvonex.UI.Mvvm.RelayCommand(() => { })));
        }

        /// <summary>
        /// Keeps every configuration in order. Last throws if the observer has not yet been told
        /// any.
        /// </summary>
        private class Observer : ICameraConfigurationObserver
        {
            public List<CameraConfiguration> Told { get; } = new List<CameraConfiguration>();

            public CameraConfiguration Last => Told.Last();

            public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
            {
                Told.Add(cameraConfiguration);
            }
        }
    }
}
