/*
 * Builds the camera card's status view model through the real container module and checks how it
 * reacts to configuration updates. Each test resolves a factory delegate and passes two callbacks
 * that only bump counters, so commands run on the status model can be counted without a user
 * interface. Configurations come from a helper that varies only the configuration status and the
 * storage status. The constructor points XDG_DATA_HOME at a fresh temporary folder before the
 * container is built, and Dispose restores the variable and deletes the folder, so whatever the
 * module writes stays out of the user's data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Configuration.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    // The status part of a camera's card, made by the container as the card makes it, told each configuration read.
    public sealed class CameraStatusTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own folder
        /// name.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-status-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved before the constructor changes it so Dispose can put it back; it may be null when
        /// the variable was unset, and setting null removes the variable again.
        /// </summary>
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly IContainer container;
        /// <summary>
        /// Counted by the callbacks handed over in NewStatus; both start at zero for each test.
        /// </summary>
        private int repairs;
        private int storageDialogs;

        public CameraStatusTests()
        {
            // Set before the container is built and restored only in Dispose, after the container
            // is gone.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            container = builder.Build();
        }

        public void Dispose()
        {
            // Disposed first, so the services it owns are released before the folder they may use
            // is deleted.
            container.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            if (Directory.Exists(folder))
            {
                // Recursive delete; the folder exists only if something wrote to it during the
                // test.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CameraOutOfContactShowsAnErrorWhoseRepairRunsTheCardsRepair()
        {
            var status = NewStatus();

            status.Update(Configuration(ConfigurationStatus.NoContact, StorageStatus.SDCard));
            status.RepairConfigurationErrorCommand.Execute(null);

            Assert.True(status.HasError);
            Assert.Equal("No contact", status.CameraStatusText);
            Assert.Equal(1, repairs);
        }

        [Fact]
        public void CameraBeingReadHasNoErrorYet()
        {
            var status = NewStatus();

            // A failing storage paired with a loading status shows that a configuration still
            // being read reports no error.
            status.Update(Configuration(ConfigurationStatus.Loading, StorageStatus.SDCardError));

            Assert.False(status.HasError);
        }

        [Fact]
        public void CameraWithAFailingStorageHasAStorageErrorThatOpensTheStorageDialog()
        {
            var status = NewStatus();

            status.Update(Configuration(ConfigurationStatus.Ok, StorageStatus.NetworkShareError));
            status.OpenStorageDialogCommand.Execute(null);

            Assert.True(status.HasError);
            Assert.True(status.HasStorageError);
            Assert.Equal(1, storageDialogs);
        }

        private IStatusViewModel NewStatus()
        {
            // The container supplies a Func for construction with parameters; the first callback
            // counts storage dialogs and the second counts repairs, matching the order in which
            // the tests assert them.
            return container.Resolve<Func<StatusViewModelParameters, IStatusViewModel>>()(
                new StatusViewModelParameters(() => storageDialogs++, () => repairs++));
        }

        private static CameraConfiguration Configuration(ConfigurationStatus status, StorageStatus storageStatus)
        {
            // A fresh CameraId on every call; the camera is only carried inside the configuration
            // and is never contacted here.
            var camera = new Camera(new CameraId(Guid.NewGuid()), "Entrance", "127.0.0.1", 80, "ACCC8E000001", new NetworkCredential(), 0);
            // Only the two status arguments vary; every other argument is an empty collection,
            // null, false or a default value.
            return new CameraConfiguration(camera, status, storageStatus, false, false, Enumerable.Empty<Resolution>(), "M3045", "9.80",
                null, null, new StorageConfiguration[0], null, null, false, false, default(CameraAudioStatus), false, false,
                Enumerable.Empty<StreamProfile>());
        }
    }
}
