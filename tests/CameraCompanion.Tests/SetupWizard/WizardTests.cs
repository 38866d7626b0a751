/*
 * Each test creates its own StandInNetwork and WizardProgram in using blocks, so both are released
 * when the test ends. The tests resolve pages from the program's container and drive them as the
 * wizard does. The create-site page validates and writes into a ConfigurationResult, and the
 * finish page applies that result and installs. The tests then read the cameras' users or the
 * program's services. Chosen turns a device into a WizardCamera with the device's own admin
 * credentials, unless a test passes wrong ones. The first test restarts the program on the same
 * folder to show what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Components.SetupWizard;
using CameraCompanion.Components.SetupWizard.CreateSite;
using CameraCompanion.Components.SetupWizard.Finish;
using CameraCompanion.Components.SetupWizard.ReadyToInstall;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.SetupWizard.TiltOrientationSelection.Private;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using DeviceStandIn;
using Telvonex.Vapix.Disks;
using Xunit;

namespace CameraCompanion.Tests.SetupWizard
{
    /// <summary>
    /// The first-run wizard and its pages, through the program's container on the stand-in network. The wizard hosts (the
    /// first-run wizard and the "Add cameras" wizard) take the add-cameras page, which names WPF types in its constructor,
    /// and the ready-to-install and tilt orientation pages take the help service or show WPF visibilities, so the test host
    /// cannot load them: these tests go through the create-site and finish pages (the finish page installs the cameras),
    /// the ready-to-install page's camera rows and the tilt orientation service, and end as the first-run wizard's
    /// completion does, creating the site with the cameras chosen.
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// The serial number used to look up one particular camera through network.Device.
        /// </summary>
        private const string CameraWithSdCard = "5CF2A0100002";
        private const string SitePassword = "secret1";

        [Fact]
        public async Task ANewSiteCreatedThroughTheFirstRunWizardHoldsTheChosenCameras()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new WizardProgram())
            {
                var device = network.Device(CameraWithSdCard);
                var result = new ConfigurationResult();

                var createSite = program.Resolve<ICreateSiteControlViewModel>();
                // The name is padded with spaces; after the restart the site is named "Shop", so
                // the name is trimmed along the way.
                createSite.SiteName = " Shop ";
                createSite.Password = SitePassword;
                createSite.ConfirmPassword = SitePassword;
                Assert.True(createSite.Validate());
                // The site name and password go into the result before any camera is added.
                createSite.AppendConfigurationResult(result);
                // The chosen camera is added to the result directly, as the add-cameras page would
                // add it.
                result.AddedCameras.Add(Chosen(device));

                // InstallAsync waits for the finish page's install task, so the camera already has
                // the admin user when the assertions run.
                var finish = await InstallAsync(program, result);
                Assert.Empty(finish.FailedCameras);
                // The admin user's name is read from the program's own setting, not written as a
                // fixed string.
                Assert.Equal(SitePassword, device.Users.Single(user => user.Name == AdminUserName(program)).Password);

                // The site is created only after the install, with the cameras reached as the
                // admin user with the site password.
                CompleteAsTheWizardDoes(program, result);

                Assert.Equal(SitePassword, program.Resolve<IPasswordService>().Password);
                Assert.Equal(CameraWithSdCard, Assert.Single(program.Resolve<ICameraService>().Cameras).SerialNumber);
                // Start disposes the container and builds a new one on the same folder, so what
                // follows is read back from storage, not from memory.
                program.Start();
                Assert.Equal("Shop", program.Resolve<ISiteService>().CurrentSite.Name);
                var stored = Assert.Single(program.Resolve<ICameraListSettingService>().Cameras);
                Assert.Equal(CameraWithSdCard, stored.SerialNumber);
                // The stored camera keeps the device's port as well as its serial number.
                Assert.Equal(device.Port, stored.Port);
            }
        }

        [Fact]
        public void TheCreateSitePageAsksForAUniqueNameAndAPasswordOfItsOwnOrTheDefaultOne()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new WizardProgram())
            {
                // Two sites already exist, so their names can be tested as names in use.
                program.Resolve<ISiteService>().AddNewCurrentSite("Office");
                program.Resolve<ISiteService>().AddNewCurrentSite("Home");
                var page = program.Resolve<ICreateSiteControlViewModel>();
                page.Password = SitePassword;
                page.ConfirmPassword = SitePassword;

                // Empty, blank, containing ';', or already taken by a site: each name must fail
                // validation, and the name is passed as the assertion's message.
                foreach (var invalidName in new[] { "", "  ", "Shop;Office", "Office", "Home" })
                {
                    page.SiteName = invalidName;
                    Assert.False(page.Validate(), invalidName);
                }

                // Shop is free, and the password and its confirmation match, so validation passes.
                page.SiteName = "Shop";
                Assert.True(page.Validate());

                // An empty password, the default password, or one containing a space is refused,
                // even though the confirmation matches each time.
                foreach (var invalidPassword in new[] { "", DefaultCredentials.DefaultTelvonexPassword, "with space" })
                {
                    page.Password = invalidPassword;
                    page.ConfirmPassword = invalidPassword;
                    Assert.False(page.Validate(), invalidPassword);
                }

                page.Password = SitePassword;
                // A confirmation that differs from the password fails validation.
                page.ConfirmPassword = SitePassword + "2";
                Assert.False(page.Validate());

                // With the site password turned off, validation passes even though the mismatched
                // pair is still set, and the result then carries the default password.
                page.UseSitePassword = false;
                Assert.True(page.Validate());
                var result = new ConfigurationResult();
                page.AppendConfigurationResult(result);
                Assert.Equal(DefaultCredentials.DefaultTelvonexPassword, result.Password);
                Assert.True(result.IsDefaultPasswordUsed);
            }
        }

        [Fact]
        public async Task TheFinishPageReportsACameraThatRefusesThePasswordAsFailed()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new WizardProgram())
            {
                var good = network.Cameras[0];
                var refusing = network.Device(CameraWithSdCard);
                // The site name and password are set directly, without going through the
                // create-site page.
                var result = new ConfigurationResult { SiteName = "Shop", Password = SitePassword };
                result.AddedCameras.Add(Chosen(good));
                // The same user name as the camera's admin but a wrong password, so this camera
                // refuses the install.
                result.AddedCameras.Add(Chosen(refusing, new NetworkCredential(refusing.AdminCredentials.UserName, "wrong")));

                var finish = await InstallAsync(program, result);

                // Only the refusing camera is reported as failed; the other camera completes.
                Assert.Equal(CameraWithSdCard, Assert.Single(finish.FailedCameras).SerialNumber);
                // Once the install is over, the page lets the user go forward but not back.
                Assert.True(finish.CanNavigateToNext);
                Assert.False(finish.CanNavigateToPrevious);
                // Every step must end as Done or Skipped even with a failed camera; any other
                // status fails the test.
                Assert.All(finish.InstallationSteps, step => Assert.Contains(step.Status, new[] { ProgressStepStatus.Done, ProgressStepStatus.Skipped }));
                // The Configuration step in particular must be Done, not Skipped.
                Assert.Equal(ProgressStepStatus.Done, finish.InstallationSteps.Single(s => s.InstallationStatus == CameraCompanion.SetupWizard.InstallCameras.InstallationStatus.Configuration).Status);
                Assert.Equal(SitePassword, good.Users.Single(user => user.Name == AdminUserName(program)).Password);
                // The refusing camera never received the admin user.
                Assert.DoesNotContain(refusing.Users, user => user.Name == AdminUserName(program));
            }
        }

        [Fact]
        public void WithNoCameraToInstallTheFinishPageEndsTheWizardAtOnce()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new WizardProgram())
            {
                var device = network.Cameras[0];
                var result = new ConfigurationResult { SiteName = "Shop", Password = SitePassword };
                var installed = Chosen(device);
                // The result holds only an already installed camera and one added from another
                // site, so nothing is left to install.
                installed.IsAlreadyInstalled = true;
                result.AddedCameras.Add(installed);
                result.AddedCameras.Add(Chosen(network.Cameras[1], isAddedFromOtherSite: true));

                var ended = false;
                // The finish page factory takes the action that is called when the wizard ends;
                // here that action records the call.
                var finish = program.Resolve<Func<Action, IFinishControlViewModel>>()(() => ended = true);
                // Called without awaiting: with nothing to install, the end action has already run
                // when this returns.
                finish.ApplyConfigurationResult(result);

                Assert.True(ended);
                Assert.True(finish.CanNavigateToNext);
                // The installed camera is left alone: no admin user is added to it.
                Assert.DoesNotContain(device.Users, user => user.Name == AdminUserName(program));
            }
        }

        [Fact]
        public async Task OnlyFisheyeCamerasWithNoTiltOrientationAreAskedForOne()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new WizardProgram())
            {
                var unset = network.Cameras[0];
                var set = network.Cameras[1];
                var refusing = network.Cameras[2];
                foreach (var fisheye in new[] { unset, set, refusing })
                {
                    fisheye.SetParameter("Properties.Image.Dewarp", "yes");
                }

                // Only this camera has an orientation; the other two fisheye cameras have none.
                set.SetParameter("ImageSource.I0.CameraTiltOrientation", "-90");
                // The unset device appears twice, on video sources 0 and 1, beside the set device
                // and one reached with a wrong password.
                var cameras = new[]
                {
                    Chosen(unset, name: "Entrance"),
                    Chosen(unset, name: "Entrance 2", videoSourceIndex: 1),
                    Chosen(set),
                    Chosen(refusing, new NetworkCredential(refusing.AdminCredentials.UserName, "wrong"))
                };

                var devices = await program.Resolve<ITiltOrientationService>().GetUnsetDevicesAsync(cameras, CancellationToken.None);

                // The two entries for the unset device become one result that carries both camera
                // names; the set and refusing devices are left out.
                var device = Assert.Single(devices);
                Assert.Equal(unset.SerialNumber, device.SerialNumber);
                Assert.Equal(unset.Port, device.Device.Port);
                Assert.Equal(new[] { "Entrance", "Entrance 2" }, device.CameraNames);

                set.SetParameter("Properties.Image.Dewarp", "");
                unset.SetParameter("Properties.Image.Dewarp", "");
                // With dewarp turned off, the first two entries, both the unset device, are no
                // longer fisheye, so no device is asked.
                Assert.Empty(await program.Resolve<ITiltOrientationService>().GetUnsetDevicesAsync(cameras.Take(2), CancellationToken.None));
            }
        }

        [Fact]
        public void TheReadyToInstallPageWarnsOfAnSdCardWithRecordingsThatTheInstallFormats()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new WizardProgram())
            {
                // A factory for the page's camera rows; each call builds a new row from the
                // camera's current values.
                var row = program.Resolve<Func<WizardCamera, CameraViewModel>>();
                var camera = Chosen(network.Device(CameraWithSdCard));

                camera.StorageToUse = SdCard(DiskFileSystem.Fat32, freeSize: 400);
                // FAT32 with 400 free brings the format warning.
                Assert.Equal(Resources.ReadyToInstall_SdCardFormatWarning, row(camera).WarningMessage);

                camera.StorageToUse = SdCard(DiskFileSystem.ExFat, freeSize: 1000);
                // exFAT with 1000 free gives no warning.
                Assert.Equal(string.Empty, row(camera).WarningMessage);

                camera.StorageToUse = SdCard(DiskFileSystem.Ext4, freeSize: 400);
                // Ext4 with the same 400 free as the FAT32 case gives no warning, so here the file
                // system alone makes the difference.
                Assert.Equal(string.Empty, row(camera).WarningMessage);

                // Once the camera counts as already installed, the same FAT32 card gives no
                // warning, and storage shows as already configured.
                camera.IsAlreadyInstalled = true;
                camera.StorageToUse = SdCard(DiskFileSystem.Fat32, freeSize: 400);
                Assert.Equal(string.Empty, row(camera).WarningMessage);
                Assert.Equal(Resources.ReadyToInstall_AlreadyConfigured, row(camera).Storage);
            }
        }

        private static Disk SdCard(DiskFileSystem fileSystem, long freeSize)
        {
            // A mounted SD card named SD_DISK; only the file system and the free size change
            // between calls.
            return new Disk("SD_DISK", "SD card", "S0", DiskConnectionStatus.Mounted, fileSystem, 1000, freeSize, false, false, false);
        }

        private static WizardCamera Chosen(StandInDevice device, NetworkCredential credentials = null, string name = null, int videoSourceIndex = 0,
            bool isAddedFromOtherSite = false)
        {
            // The name defaults to the model, and the firmware comes from the device, so the
            // services see its current version.
            return new WizardCamera(name ?? device.Model, device.Address, device.Port, device.SerialNumber, credentials ?? device.AdminCredentials,
                videoSourceIndex, device.Model, false, false, false, device.Firmware, null, isAddedFromOtherSite);
        }

        private static async Task<FinishControlViewModel> InstallAsync(WizardProgram program, ConfigurationResult result)
        {
            // Cast to FinishControlViewModel so its InstallTask can be awaited; the end action
            // does nothing here.
            var finish = (FinishControlViewModel)program.Resolve<Func<Action, IFinishControlViewModel>>()(() => { });
            finish.ApplyConfigurationResult(result);
            // Waits for the install that ApplyConfigurationResult started, so callers see the
            // finished page state.
            await finish.InstallTask;
            return finish;
        }

        private static string AdminUserName(WizardProgram program)
        {
            return program.Resolve<IAdminUserNameSetting>().Value;
        }

        /// <summary>
        /// The first-run wizard's completion: the site is created with the chosen cameras, reached as the site's administrator.
        /// </summary>
        private static void CompleteAsTheWizardDoes(WizardProgram program, ConfigurationResult result)
        {
            // The cameras are converted using the admin user and the site password that the
            // install has just set on them.
            var siteCredentials = new NetworkCredential(AdminUserName(program), result.Password);
            program.Resolve<ICreateSiteService>().CreateSite(result.SiteName, result.Password,
                result.AddedCameras.Select(camera => camera.ConvertToAddableCamera(siteCredentials)).ToList());
        }
    }
}
