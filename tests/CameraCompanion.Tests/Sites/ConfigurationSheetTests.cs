/*
 * Tests the data IConfigurationSheetService collects from each camera of the current site, for
 * cameras on a StandInNetwork used by a StandInProgram. The first test checks status, snapshot,
 * firmware, model name, recording configurations and SD card state for a repaired camera and for
 * one never repaired. The second checks that a camera with no device behind it, and one whose
 * administrator password was changed elsewhere, get their own statuses while the other cameras are
 * still read. The third shows that an Operator user gets InvalidCredentials even for a repaired
 * camera. RepairAsync and ChangeAdministratorPasswordAsync prepare the cameras before the data is
 * collected.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.ConfigurationSheet;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Sites
{
    /// <summary>
    /// The configuration sheet's data, as the site page's "save configuration sheet" collects it from the site's cameras
    /// before it is written as a PDF. The PDF itself (System.Drawing fonts and images, the theme's images) cannot be
    /// made in the test host; the build checks it.
    /// </summary>
    public class ConfigurationSheetTests
    {
        [Fact]
        public async Task EachCameraOfTheSiteGivesItsSettingsAsTheCameraHasThemNow()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var dome = network.Device("5CF2A0100001");
                var sdCamera = network.Device("5CF2A0100002");
                // The dome is added but never repaired, while the SD camera is repaired. The order
                // of AddToSite is the order of the sheet data asserted below.
                program.AddToSite(dome);
                await RepairAsync(program, program.AddToSite(sdCamera));
                // Set after the repair, so the sheet must show the firmware the camera reports
                // when it is read, not an earlier value.
                sdCamera.SetParameter("Properties.Firmware.Version", "10.2.0");
                sdCamera.SetDisk("SD_DISK", "connected", "ext4");

                // ToList so the entries can be indexed in the order the cameras were added.
                var data = (await program.Resolve<IConfigurationSheetService>().GetConfigurationDataAsync(CancellationToken.None)).ToList();

                Assert.Equal(new[] { dome.Model, sdCamera.Model }, data.Select(d => d.Camera.Name));
                // The dome has not been given the program's stream profiles and recording rules: a configuration error.
                Assert.Equal(new[] { ConfigurationStatus.ConfigurationError, ConfigurationStatus.Ok }, data.Select(d => d.Status));
                // The dome has a configuration error and gets no snapshot stream, while the Ok
                // camera gets one.
                Assert.Null(data[0].SnapshotStream);
                Assert.NotNull(data[1].SnapshotStream);
                // The dome's firmware comes back as an empty string, not null.
                Assert.Equal(new[] { string.Empty, "10.2.0" }, data.Select(d => d.GeneralData.FirmwareVersion));
                // The model name ends with a space and the device's model, so something is placed
                // before the model.
                Assert.EndsWith(" " + sdCamera.Model, data[1].GeneralData.ModelName);
                Assert.NotNull(data[1].ContinuousConfiguration);
                Assert.NotNull(data[1].MotionConfiguration);
                // A disk "SD_DISK" reported as connected with ext4 gives SDCard and one slot on
                // the device.
                Assert.Equal(StorageStatus.SDCard, data[1].StorageStatus);
                Assert.Equal(1, data[1].NumberOfSdCardSlotsOnDevice);

                // With the disk now unmounted, a second collection gives SDCardError, so the
                // storage state is read again on each call.
                sdCamera.SetDisk("SD_DISK", "unmounted", "ext4");
                data = (await program.Resolve<IConfigurationSheetService>().GetConfigurationDataAsync(CancellationToken.None)).ToList();
                Assert.Equal(StorageStatus.SDCardError, data[1].StorageStatus);
            }
        }

        [Fact]
        public async Task ACameraThatCannotBeReachedOrRefusesTheSitePasswordIsMarkedAndTheOthersAreRead()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                await RepairAsync(program, program.AddToSite(network.Device("5CF2A0100002")));
                program.Resolve<ICameraService>().AddRange(new[]
                {
                    new Camera(new CameraId(Guid.NewGuid()), "gone", "127.0.0.1", StandInProgram.FreePort(), "5CF2A01000FF", new NetworkCredential(), 0)
                });
                var changed = network.Device("5CF2A0100003");
                program.AddToSite(changed);
                // The password is changed after the camera was added, so the credentials the
                // program holds for it no longer match.
                await ChangeAdministratorPasswordAsync(changed, "another");

                var data = (await program.Resolve<IConfigurationSheetService>().GetConfigurationDataAsync(CancellationToken.None)).ToList();

                // The statuses follow the order the cameras were added: repaired, unreachable,
                // then changed password.
                Assert.Equal(
                    new[] { ConfigurationStatus.Ok, ConfigurationStatus.NoContact, ConfigurationStatus.InvalidCredentials },
                    data.Select(d => d.Status));
                Assert.Null(data[1].SnapshotStream);
                // A camera refused with InvalidCredentials also has an empty firmware version.
                Assert.Equal(string.Empty, data[2].GeneralData.FirmwareVersion);
            }
        }

        [Fact]
        public async Task OnlyTheSiteAdministratorReadsTheCamerasRecordingSettings()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                await RepairAsync(program, program.AddToSite(network.Device("5CF2A0100002")));
                // The user is switched to Operator after the repair, so the refusal comes from the
                // access level and not from the camera's configuration.
                program.Resolve<ICurrentUserService>().SetCurrentUser(UserAccessLevel.Operator);

                var data = (await program.Resolve<IConfigurationSheetService>().GetConfigurationDataAsync(CancellationToken.None)).Single();

                Assert.Equal(ConfigurationStatus.InvalidCredentials, data.Status);
            }
        }

        /// <summary>
        /// Gives the camera the program's stream profiles and recording rules, as the configuration page's repair does.
        /// </summary>
        private static async Task RepairAsync(StandInProgram program, Camera camera)
        {
            // The refresh and the repair are awaited in turn, the refresh first.
            var service = program.Resolve<ICameraConfigurationService>();
            await service.RefreshConfigurationAsync(camera);
            await service.RepairConfigurationErrorAsync(camera);
        }

        /// <summary>
        /// Changes the camera's administrator password as another program would, through the camera's pwdgrp.cgi.
        /// </summary>
        private static async Task ChangeAdministratorPasswordAsync(StandInDevice camera, string password)
        {
            using (var client = new HttpClient())
            {
                var administrator = camera.AdminCredentials;
                // Basic authentication with the device's administrator user name and password,
                // encoded as ASCII and then Base64.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.ASCII.GetBytes(administrator.UserName + ":" + administrator.Password)));
                var answer = await client.GetStringAsync(new Uri(camera.BaseUri,
                    "vapix-cgi/pwdgrp.cgi?action=update&user=" + administrator.UserName + "&pwd=" + password));
                // The camera answers a successful update with text beginning "Modified".
                Assert.StartsWith("Modified", answer);
            }
        }
    }
}
