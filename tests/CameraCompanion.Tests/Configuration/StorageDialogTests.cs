using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage;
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
            using (var network = StandInNetwork.Start(NasConfigurationTests.NasOfItsOwn()))
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[2];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "camerapass");

                await service.SetNetworkShareStorageConfigurationAsync(new StorageConfiguration(share, true) { CleanUpMaxAgeForDisk = 30 }, camera);

                var disk = device.Disks.Single(d => d.Id == "NetworkShare");
                Assert.Equal("30", device.GetParameter("Storage." + disk.Group + ".CleanupMaxAge"));
                var selected = observer.Last.SelectedStorageConfiguration;
                Assert.Equal(StorageStatus.NetworkShare, observer.Last.StorageStatus);
                Assert.Equal(@"\\" + network.Nas.Address + @"\Recordings", selected.Path);
                Assert.Equal("camera", selected.NetworkShare.UserName);
                Assert.True(selected.IsAutoConfigurable);
                Assert.Equal(30, selected.CleanUpMaxAgeForDisk);
            }
        }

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
