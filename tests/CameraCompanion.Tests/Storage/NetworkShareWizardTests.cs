/*
 * Each test starts a StandInNetwork and a StandInProgram, or a WizardProgram where no network is
 * needed, and resolves a wizard page or service, mostly through a container factory delegate.
 * Configuration and Row build the NetworkShareWizardConfiguration the pages read: the network's
 * NAS as the chosen device, two share names, discovery credentials the camera either accepts or
 * refuses, and one wizard row for the camera with serial 5CF2A0100002. Pages take it with
 * ApplyConfigurationResultAsync and are checked through Validate, OnNavigatingToNextAsync and
 * their status properties. They write their choices back with AppendConfigurationResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Components.SetupWizard.StorageSetup;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddManually;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddUsers;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Discovery;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Information;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareSelection;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkShares;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.AddUsers;
using CameraCompanion.SetupWizard;
using CameraCompanion.Tests.Devices;
using CameraCompanion.Tests.SetupWizard;
using DeviceStandIn;
using Services.Components.NetworkShares;
using Xunit;

namespace CameraCompanion.Tests.Storage
{
    /// <summary>
    /// The network share wizard's pages and the services under them, built by the container, on the stand-in network. The
    /// wizard's dialog and the automatic configuration page take the view service and show message boxes (WPF types), so
    /// they are checked by the build; the automatic page's service path is NasConfigurationTests'.
    /// </summary>
    public class NetworkShareWizardTests
    {
        [Fact]
        public async Task TheStorageDeviceOnTheNetworkIsFoundAndNotTheCameras()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var found = new List<NetworkShareDevice>();

                // The callback locks the list, so it stays whole if devices are reported from more
                // than one thread.
                await program.Resolve<INetworkShareDiscoveryService>().SearchAsync(device => { lock (found) found.Add(device); }, CancellationToken.None);

                // Found names must be exactly the friendly names of the network's non-camera
                // devices, in any order, so no camera may appear.
                Assert.Equal(network.Devices.Where(device => !device.IsCamera).Select(device => device.FriendlyName).OrderBy(name => name),
                    found.Select(device => device.Name).OrderBy(name => name));
                // The NAS is picked out by a fragment of its name.
                var nas = Assert.Single(found, device => device.Name.Contains("Q193I00042"));
                Assert.Equal("QNAP", nas.Manufacturer);
                Assert.Equal(network.Nas.Address, nas.HostAddress);
                // Only the scheme and address are fixed at the start of the admin page address.
                Assert.StartsWith("http://" + network.Nas.Address, nas.AdminPageAddress);
                // The stand-in NAS lists no shares to anyone (it speaks no SMB): the wizard asks for credentials.
                Assert.True(nas.HasListNetworkSharesError);
            }
        }

        [Fact]
        public async Task AShareChosenFromTheDevicesListIsTestedByTheCameraAndHandedOn()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var page = SelectionPage(program);
                var configuration = Configuration(program, network, "camerapass");
                // The page takes the device, share names and camera rows from the configuration.
                await page.ApplyConfigurationResultAsync(configuration);
                page.NetworkShareName = "Recordings";

                Assert.True(page.CanNavigateToNext);
                // Going to the next page has the camera test the chosen share; with the accepted
                // password it succeeds.
                Assert.True(await page.OnNavigatingToNextAsync());
                // This writes the tested share into CurrentNetworkShareInfo.
                page.AppendConfigurationResult(configuration);

                Assert.Equal(NetworkShareStatus.Ok, page.ShareTestStatus);
                var share = configuration.CurrentNetworkShareInfo;
                Assert.Equal(network.Nas.Address, share.Address);
                Assert.Equal("Recordings", share.ShareName);
                Assert.Equal("camera", share.UserName);
                // The discovery credentials travel with the share.
                Assert.Equal("camerapass", share.Password);
            }
        }

        [Fact]
        public async Task AShareTheCameraCannotUseKeepsTheWizardOnTheSelectionPage()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var page = SelectionPage(program);
                // A password the camera cannot mount the share with.
                var configuration = Configuration(program, network, "wrong");
                await page.ApplyConfigurationResultAsync(configuration);

                // The first of the configuration's share names is selected until one is chosen.
                Assert.Equal("Public", page.NetworkShareName);
                page.NetworkShareName = "Recordings";
                // False keeps the wizard on this page. The status and its text explain the mount
                // error, and the share can be chosen again.
                Assert.False(await page.OnNavigatingToNextAsync());

                Assert.Equal(NetworkShareStatus.MountError, page.ShareTestStatus);
                Assert.NotEmpty(page.ShareTestStatusText);
                Assert.True(page.CanSelect);
            }
        }

        [Fact]
        public async Task AShareEnteredByHandIsTestedByTheCameraAndHandedOnWithItsUser()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var page = (NetworkShareControlViewModel)program.Resolve<INetworkShareControlViewModel>();
                // Manual entry with one camera row and no discovered device.
                var configuration = new NetworkShareWizardConfiguration { IsEnteringManually = true, WizardCameras = new[] { Row(program, network) } };
                await page.ApplyConfigurationResultAsync(configuration);
                Assert.False(page.IsSkipped);

                page.NetworkSharePath = @"\\" + network.Nas.Address + @"\Recordings";
                page.UserName = "camera";
                page.Password = "wrong";
                // Validate checks only the path's form, so it passes with a wrong password; the
                // camera's test on navigating is what fails.
                Assert.True(page.Validate());
                Assert.False(await page.OnNavigatingToNextAsync());
                Assert.Equal(NetworkShareStatus.MountError, page.ShareTestStatus);

                page.Password = "camerapass";
                // Once the password is corrected, the same page goes on.
                Assert.True(await page.OnNavigatingToNextAsync());
                page.AppendConfigurationResult(configuration);

                var share = configuration.CurrentNetworkShareInfo;
                Assert.Equal(network.Nas.Address, share.Address);
                Assert.Equal("Recordings", share.ShareName);
                Assert.Equal("camera", share.UserName);
                Assert.Equal("camerapass", share.Password);
                // Manual entry also fills the discovery credentials and the admin page address,
                // derived from the host in the path.
                Assert.Equal("camera", configuration.DiscoveryUserName);
                Assert.Equal("camerapass", configuration.DiscoveryPassword);
                Assert.Equal("http://" + network.Nas.Address, configuration.CurrentNetworkShareAdminPageAddress);
            }
        }

        [Fact]
        public void ASharePathThatIsNoHostAndShareIsRefused()
        {
            using (var program = new WizardProgram())
            {
                var page = program.Resolve<INetworkShareControlViewModel>();
                var validator = new NetworkSharePathValidator();

                // A path with a folder below the share is refused, and no share info is made from
                // it.
                page.NetworkSharePath = @"\\nas-1.local\Recordings\Camera";

                Assert.False(page.Validate());
                Assert.Null(page.NetworkShareInfo);
                // Only \\host\share passes. A trailing backslash, a URL, a space in the host, a
                // space before the share and an empty path are each refused.
                Assert.True(validator.Validate(@"\\nas-1.local\Recordings"));
                Assert.False(validator.Validate(@"\\nas-1.local\Recordings\"));
                Assert.False(validator.Validate("http://nas-1.local/Recordings"));
                Assert.False(validator.Validate(@"\\nas 1\Recordings"));
                Assert.False(validator.Validate(@"\\nas-1.local\ Recordings"));
                Assert.False(validator.Validate(string.Empty));
            }
        }

        [Fact]
        public async Task ThePagesSkipWhatTheWizardsChoicesMakeNeedless()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var selection = SelectionPage(program);
                var information = program.Resolve<INetworkShareInfoControlViewModel>();
                var configuration = Configuration(program, network, "camerapass");

                // With manual entry chosen, the share selection page skips itself.
                configuration.IsEnteringManually = true;
                await selection.ApplyConfigurationResultAsync(configuration);
                Assert.True(selection.IsSkipped);

                // The information page is skipped for an automatic installation and shown
                // otherwise, with the NAS's admin address.
                configuration.IsAutomaticInstallation = true;
                await information.ApplyConfigurationResultAsync(configuration);
                Assert.True(information.IsSkipped);

                configuration.IsAutomaticInstallation = false;
                await information.ApplyConfigurationResultAsync(configuration);
                Assert.False(information.IsSkipped);
                Assert.Equal("http://" + network.Nas.Address, information.AdminAddress);
            }
        }

        [Fact]
        public async Task AUserSetOnACameraIsTestedByTheCameraAndRemoved()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                // Each report is the camera's serial, the share info it was tested with, and the
                // status reached.
                var reports = new List<Tuple<string, NetworkShareInfo, NetworkShareStatus>>();
                // The row factory takes the wizard camera, a predicate that here always answers
                // false, and the report callback.
                var row = program.Resolve<Func<StorageCameraInformation, IStorageCameraControlViewModel>>()(new StorageCameraInformation(
                    Row(program, network), info => false, (serial, info, status) => reports.Add(Tuple.Create(serial, info, status))));
                row.ShareDeviceInfo = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings");

                row.UserName = "camera";
                row.Password = "camerapass";
                // Setting a user reports Working and then Ok, each time for this camera's serial
                // and with the user in the share info.
                await row.SetUserCommand.ExecuteAsync(null);

                Assert.Equal(new[] { NetworkShareStatus.Working, NetworkShareStatus.Ok }, reports.Select(report => report.Item3));
                Assert.All(reports, report => Assert.Equal("5CF2A0100002", report.Item1));
                Assert.Equal("camera", reports.Last().Item2.UserName);

                reports.Clear();
                row.Password = "wrong";
                await row.SetUserCommand.ExecuteAsync(null);
                // With a wrong password the last report is a mount error.
                Assert.Equal(NetworkShareStatus.MountError, reports.Last().Item3);

                reports.Clear();
                // Removing the user runs synchronously and reports exactly once, as untested and
                // with no user name.
                row.RemoveUserCommand.Execute(null);
                Assert.Equal(NetworkShareStatus.Untested, reports.Single().Item3);
                Assert.Null(reports.Single().Item2.UserName);
            }
        }

        [Fact]
        public async Task TheAddUsersPageGoesOnOnceACameraHasAUserItCanUse()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var updates = 0;
                // The page calls the given action when it updates; the counter shows it did.
                var page = program.Resolve<Func<Action, IAddStorageUserControlViewModel>>()(() => updates++);
                var configuration = Configuration(program, network, "camerapass");
                configuration.CurrentNetworkShareInfo = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings");
                await page.ApplyConfigurationResultAsync(configuration);
                // No camera has a usable user yet, so the page cannot go on.
                Assert.False(page.Validate());

                var row = page.StorageCameras.Single();
                row.UserName = "camera";
                row.Password = "camerapass";
                await row.SetUserCommand.ExecuteAsync(null);
                page.AppendConfigurationResult(configuration);

                Assert.Equal(NetworkShareStatus.Ok, row.ShareTestStatus);
                Assert.Equal("camera", row.ShareDeviceInfo.UserName);
                Assert.True(updates > 0);
                Assert.True(page.Validate());
                // The configuration now shows no camera missing a user.
                Assert.False(configuration.IsAnyUserMissing());

                // Back on the share's page, the same share name is given on another host: the cameras are set to the new share.
                configuration.CurrentNetworkShareInfo = new NetworkShareInfo("Recordings", "nas-2.local", "Recordings");
                await page.ApplyConfigurationResultAsync(configuration, true);
                Assert.Equal("nas-2.local", row.ShareDeviceInfo.Address);
            }
        }

        private static IShareSelectionControlViewModel SelectionPage(StandInProgram program)
        {
            // The page factory takes an async and a plain callback; both do nothing here.
            return program.Resolve<Func<Func<Task>, Action, IShareSelectionControlViewModel>>()(() => Task.CompletedTask, () => { });
        }

        private static NetworkShareWizardConfiguration Configuration(StandInProgram program, StandInNetwork network, string password)
        {
            var nas = network.Nas;
            // Built by hand from the NAS's details, so these tests do not depend on discovery.
            var device = new NetworkShareDevice(nas.FriendlyName, nas.Manufacturer, nas.Address, "http://" + nas.Address, nas.Address,
                nas.Model, false, Enumerable.Empty<string>());
            return new NetworkShareWizardConfiguration
            {
                Device = program.Resolve<Func<NetworkShareDevice, INetworkStorageDeviceViewModel>>()(device),
                CurrentNetworkShareAdminPageAddress = "http://" + nas.Address,
                ShareNames = new[] { "Public", "Recordings" },
                DiscoveryUserName = "camera",
                DiscoveryPassword = password,
                WizardCameras = new[] { Row(program, network) }
            };
        }

        private static IWizardStorageCameraViewModel Row(StandInProgram program, StandInNetwork network)
        {
            // The one camera the wizard rows are built from, found by its serial number.
            var camera = network.Device("5CF2A0100002");
            var wizardCamera = new WizardCamera(camera.Model, camera.Address, camera.Port, camera.SerialNumber, camera.AdminCredentials, 0,
                camera.Model, false, false, false, camera.Firmware, camera.Address, false);
            return program.Resolve<Func<WizardCamera, IWizardStorageCameraViewModel>>()(wizardCamera);
        }
    }
}
