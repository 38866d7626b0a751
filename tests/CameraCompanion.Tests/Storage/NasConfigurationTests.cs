/*
 * Runs the program's NAS service against a StandInNetwork. INasService detects whether a host has
 * a NAS interface it can configure. It builds a configuration for given cameras with the NAS
 * administrator's credentials and then applies it, creating a user for the camera. Success is
 * checked on the NAS, through the user's quota, and on the camera, which must mount the share as
 * that user. Failures cover a wrong administrator password, a volume too small for the cameras and
 * a host with no NAS interface.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Telvonex.Vapix.Shares;
using Xunit;

namespace CameraCompanion.Tests.Storage
{
    /// <summary>
    /// The automatic configuration of a NAS for the cameras through the program's NAS service and its QNAP or Buffalo
    /// interface, on the stand-in NASes (each at a loopback address of its own, as their web interfaces have fixed ports).
    /// </summary>
    public class NasConfigurationTests
    {
        /// <summary>
        /// Serial number by which network.Device finds the Buffalo NAS.
        /// </summary>
        private const string BuffaloSerialNumber = "70741562100277";
        /// <summary>
        /// Administrator credentials the QNAP NAS accepts; the Buffalo has its own below, and the
        /// refusal tests pass a wrong password instead.
        /// </summary>
        private static readonly NetworkCredential NasAdmin = new NetworkCredential("admin", "nasadmin");
        private static readonly NetworkCredential BuffaloAdmin = new NetworkCredential("admin", "buffaloadmin");

        [Fact]
        public async Task TheNasIsConfiguredAndTheCameraRecordsWithItsOwnUser()
        {
            using (var network = StandInNetwork.Start(StandInProgram.DevicesOfTheirOwn()))
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var nasService = program.Resolve<INasService>();

                Assert.True(await nasService.IsAutoConfigurableNasAsync(network.Nas.Address, CancellationToken.None));
                // Configuration takes two steps: this call returns a configuration for the one
                // camera, and ConfigureNasAsync applies it.
                var configuration = await nasService.BuildNasConfigurationAsync(network.Nas.Address, NasAdmin, "Recordings",
                    new[] { new CameraNasInfo(camera.SerialNumber, true) }, CancellationToken.None);
                var result = await nasService.ConfigureNasAsync(configuration, CancellationToken.None);

                Assert.Equal(NasCommunicationResult.Success, result.NasCommunicationResult);
                // Single also checks that exactly one user was created, for the one camera passed
                // in.
                var user = result.CameraNasUsers.Single();
                Assert.Equal(camera.SerialNumber, user.CameraSerialNumber);
                // The quota is read back from the NAS in MB under the created user's name.
                Assert.Equal(3500000, network.Nas.NasQuotaMB(user.UserName));
                // The created user's name and password go into a share description that the camera
                // itself tests through IStorageService, so success means the camera can mount the
                // share, not only that the NAS took the call.
                var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", user.UserName, user.Password);
                Assert.Equal(NetworkShareTestResult.Ok, await program.Resolve<IStorageService>().TestNetworkShareAsync(
                    new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials), share, CancellationToken.None));
            }
        }

        [Fact]
        public async Task TheNasRefusesAWrongAdministratorPassword()
        {
            using (var network = StandInNetwork.Start(StandInProgram.DevicesOfTheirOwn()))
            using (var program = new StandInProgram(network))
            {
                var configuration = await program.Resolve<INasService>().BuildNasConfigurationAsync(network.Nas.Address,
                    new NetworkCredential("admin", "wrong"), "Recordings", new[] { new CameraNasInfo("5CF2A0100002", true) }, CancellationToken.None);

                // The wrong password is already reported by the build step, and applying that
                // configuration reports the same error instead of going on.
                Assert.Equal(NasCommunicationResult.InvalidCredentialsError, configuration.NasCommunicationResult);
                Assert.Equal(NasCommunicationResult.InvalidCredentialsError, (await program.Resolve<INasService>().ConfigureNasAsync(configuration, CancellationToken.None)).NasCommunicationResult);
            }
        }

        [Fact]
        public async Task TheBuffaloNasIsRecognisedAndConfiguredForTheCamera()
        {
            using (var network = StandInNetwork.Start(StandInProgram.DevicesOfTheirOwn()))
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                var buffalo = network.Device(BuffaloSerialNumber);
                var nasService = program.Resolve<INasService>();

                Assert.True(await nasService.IsAutoConfigurableNasAsync(buffalo.Address, CancellationToken.None));
                // Asked after detection above has run for this address; the cached interface for
                // it must be the Buffalo one, not the QNAP one the other tests use.
                Assert.IsAssignableFrom<IBuffaloNasApi>(program.Resolve<INasApiSelector>().GetNasApiFromCache(buffalo.Address));
                var configuration = await nasService.BuildNasConfigurationAsync(buffalo.Address, BuffaloAdmin, "Surveillance",
                    new[] { new CameraNasInfo(camera.SerialNumber, true) }, CancellationToken.None);
                var result = await nasService.ConfigureNasAsync(configuration, CancellationToken.None);

                Assert.Equal(NasCommunicationResult.Success, result.NasCommunicationResult);
                var user = result.CameraNasUsers.Single();
                Assert.Equal(camera.SerialNumber, user.CameraSerialNumber);
                // The volume's free room (2,000 GB) as the user's quota, which a Buffalo is given in GB.
                Assert.Equal(2048000, buffalo.NasQuotaMB(user.UserName));
                var share = new NetworkShareInfo("Surveillance", buffalo.Address, "Surveillance", user.UserName, user.Password);
                Assert.Equal(NetworkShareTestResult.Ok, await program.Resolve<IStorageService>().TestNetworkShareAsync(
                    new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials), share, CancellationToken.None));
            }
        }

        [Fact]
        public async Task TheBuffaloNasRefusesAWrongAdministratorPassword()
        {
            using (var network = StandInNetwork.Start(StandInProgram.DevicesOfTheirOwn()))
            using (var program = new StandInProgram(network))
            {
                var configuration = await program.Resolve<INasService>().BuildNasConfigurationAsync(network.Device(BuffaloSerialNumber).Address,
                    new NetworkCredential("admin", "wrong"), "Surveillance", new[] { new CameraNasInfo("5CF2A0100002", true) }, CancellationToken.None);

                Assert.Equal(NasCommunicationResult.InvalidCredentialsError, configuration.NasCommunicationResult);
                // As in the QNAP case, the Buffalo path reports the wrong password both when
                // building and when applying.
                Assert.Equal(NasCommunicationResult.InvalidCredentialsError, (await program.Resolve<INasService>().ConfigureNasAsync(configuration, CancellationToken.None)).NasCommunicationResult);
            }
        }

        [Fact]
        public async Task AVolumeWithoutRoomForTheCamerasIsNotConfigured()
        {
            using (var network = StandInNetwork.Start(StandInProgram.DevicesOfTheirOwn()))
            using (var program = new StandInProgram(network))
            {
                // The volume is shrunk to 2000 MB with 1500 MB free before building for two
                // cameras, which must not fit.
                network.Nas.SetParameter("Volume.TotalSizeMB", "2000");
                network.Nas.SetParameter("Volume.FreeSizeMB", "1500");
                var configuration = await program.Resolve<INasService>().BuildNasConfigurationAsync(network.Nas.Address, NasAdmin, "Recordings",
                    new[] { new CameraNasInfo("5CF2A0100001", true), new CameraNasInfo("5CF2A0100002", true) }, CancellationToken.None);

                Assert.Equal(NasCommunicationResult.NotEnoughRoomError, configuration.NasCommunicationResult);
                // With too little room no users are planned at all, not a subset that would fit.
                Assert.Empty(configuration.UsersToAddOrModify);
            }
        }

        [Fact]
        public async Task AHostWithoutANasInterfaceIsNotAutoConfigurable()
        {
            using (var network = StandInNetwork.Start(StandInProgram.DevicesOfTheirOwn()))
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");

                // A camera's address answers but has no NAS interface, so detection returns false
                // rather than failing.
                Assert.False(await program.Resolve<INasService>().IsAutoConfigurableNasAsync(camera.Address, CancellationToken.None));
            }
        }
    }
}
