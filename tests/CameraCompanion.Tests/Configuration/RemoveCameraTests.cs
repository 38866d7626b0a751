using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    /// <summary>
    /// Removing a camera from the site through the remove-camera service chain that the remove dialog calls (the dialog's
    /// view model takes the view service and WPF types and so cannot load here): the camera alone, with its recordings
    /// stopped, or with its recordings on the NAS removed.
    /// </summary>
    public class RemoveCameraTests
    {
        /// <summary>
        /// NAS administrator credentials, used both to set up the camera's NAS user and, inside
        /// CameraNasInfo, to let the removal reach the NAS.
        /// </summary>
        private static readonly NetworkCredential NasAdmin = new NetworkCredential("admin", "nasadmin");

        [Fact]
        public async Task ARemovedCameraIsGoneFromTheSite()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = program.AddToSite(network.Cameras[0]);
                var other = program.AddToSite(network.Cameras[1]);

                // With both option flags false, only the camera is removed and the call returns
                // true.
                Assert.True(await program.Resolve<IRemoveCameraService>().RemoveCameraAsync(camera,
                    new RemoveCameraOptions(false, false, new CameraNasInfo(camera.SerialNumber, false)), CancellationToken.None));

                var cameras = program.Resolve<ICameraService>();
                Assert.Null(cameras.TryGetCamera(camera.Id));
                // Exactly the second camera remains, so the removal touched no other camera.
                Assert.Equal(new[] { other.Id }, cameras.Cameras.Select(c => c.Id));
            }
        }

        [Fact]
        public async Task StoppingTheRecordingsTurnsOffTheCamerasRecordingRulesBeforeItIsRemoved()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Device("5CF2A0100002");
                var camera = program.AddToSite(device);
                // Installing the stream profile action rules for the SD card gives the camera an
                // enabled ACC_Motion rule, and the next assertion proves it. Without that, the
                // later check that no rule is enabled could pass without the removal doing
                // anything.
                await program.Resolve<IStreamProfileActionRuleInstallation>().InstallAsync(camera.ToVapixCamera(false, false), "SD_DISK");
                Assert.Contains(device.ActionRules, rule => (string)rule.Attribute("Name") == "ACC_Motion" && (string)rule.Attribute("Enabled") == "true");

                Assert.True(await program.Resolve<IRemoveCameraService>().RemoveCameraAsync(camera,
                    new RemoveCameraOptions(true, false, new CameraNasInfo(camera.SerialNumber, false)), CancellationToken.None));

                // No rule of any name is left enabled, not only ACC_Motion.
                Assert.DoesNotContain(device.ActionRules, rule => (string)rule.Attribute("Enabled") == "true");
                Assert.Null(program.Resolve<ICameraService>().TryGetCamera(camera.Id));
            }
        }

        [Fact]
        public async Task RemovingTheRecordingsDeletesTheCamerasNasUserAndUnbindsItsShare()
        {
            using (var network = StandInNetwork.Start(StandInProgram.DevicesOfTheirOwn()))
            using (var program = new StandInProgram(network))
            {
                var device = network.Device("5CF2A0100002");
                var camera = program.AddToSite(device);
                var nas = program.Resolve<INasService>();
                // Builds a NAS configuration for this one camera. Configuring the NAS from it
                // yields exactly one camera user, since Single throws on any other count.
                var configuration = await nas.BuildNasConfigurationAsync(network.Nas.Address, NasAdmin, "Recordings",
                    new[] { new CameraNasInfo(camera.SerialNumber, true) }, CancellationToken.None);
                var user = (await nas.ConfigureNasAsync(configuration, CancellationToken.None)).CameraNasUsers.Single();
                // Binds a share on the camera with that user's credentials, so there is both a NAS
                // user and a bound share for the removal to undo.
                await program.Resolve<IPrepareStorageService>().PrepareNewNetworkShareAsync(camera.ToVapixDevice(),
                    new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", user.UserName, user.Password));
                // A quota for the user shows that the user exists on the NAS.
                Assert.NotNull(network.Nas.NasQuotaMB(user.UserName));
                Assert.Contains(device.CameraShares, share => share.IsBound);

                Assert.True(await program.Resolve<IRemoveCameraService>().RemoveCameraAsync(camera,
                    new RemoveCameraOptions(true, true, new CameraNasInfo(camera.SerialNumber, NasAdmin, "Recordings", network.Nas.Address)), CancellationToken.None));

                // The user has no quota any more, meaning it was deleted from the NAS.
                Assert.Null(network.Nas.NasQuotaMB(user.UserName));
                Assert.DoesNotContain(device.CameraShares, share => share.IsBound);
                Assert.Null(program.Resolve<ICameraService>().TryGetCamera(camera.Id));
            }
        }

        [Fact]
        public async Task ACameraWithNoShareIsKeptWhenItsRecordingsAreToBeRemoved()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = program.AddToSite(network.Device("5CF2A0100002"));

                // The camera has never had a share, so removing its recordings fails: the call
                // returns false and the camera stays on the site.
                Assert.False(await program.Resolve<IRemoveCameraService>().RemoveCameraAsync(camera,
                    new RemoveCameraOptions(true, true, new CameraNasInfo(camera.SerialNumber, NasAdmin, "Recordings", network.Nas.Address)), CancellationToken.None));

                Assert.NotNull(program.Resolve<ICameraService>().TryGetCamera(camera.Id));
            }
        }
    }
}
