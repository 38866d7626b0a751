/*
 * Runs IInstallService.InstallCamerasAsync against StandInNetwork cameras through a
 * WebServicesProgram and checks on the cameras what the install left behind: time settings, users,
 * stream profiles, action rules and storage. Each test instance starts its own network, web
 * services and program, and Dispose stops them in reverse order. InstallAsync passes the site
 * password, no firmware and a progress callback that records each status with its camera's serial
 * in statuses. Rules are read back through the program's IActionRuleClient, and stream profile
 * names straight from the camera's parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Tests.SignIn;
using DeviceStandIn;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.ActionRules.Actions;
using Telvonex.Web.Firmware;
using Xunit;

namespace CameraCompanion.Tests.SetupWizard.Install
{
    /// <summary>
    /// The install of cameras the setup wizard's finish page starts (<see cref="IInstallService"/>), on stand-in cameras: the
    /// storage the storage page chose, the site's password, no firmware to install.
    /// </summary>
    public sealed class InstallCamerasTests : IDisposable
    {
        /// <summary>
        /// The password the install is expected to set on both the root and the ACCAdmin users.
        /// </summary>
        private const string SitePassword = "site-secret";

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly WebServices webServices = new WebServices();
        private readonly WebServicesProgram program;
        /// <summary>
        /// Each entry pairs a reported status with its camera's serial; the callback locks the list
        /// before adding, so reports from different threads append one at a time.
        /// </summary>
        private readonly List<KeyValuePair<InstallationStatus, string>> statuses = new List<KeyValuePair<InstallationStatus, string>>();

        public InstallCamerasTests()
        {
            // Built in the constructor because it needs the webServices field, which a field
            // initializer cannot refer to.
            program = new WebServicesProgram(WebServicesProgram.HostOf(webServices));
        }

        /// <summary>
        /// Stops in the reverse order of creation: the program first, then the web services, then
        /// the network.
        /// </summary>
        public void Dispose()
        {
            program.Dispose();
            webServices.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task InstalledCameraHasTheTimeUsersLedRulesStreamProfilesAndRecordingRules()
        {
            var camera = network.Cameras[1];
            // Lets the storage setup choose for Cameras[1], which the next assertion shows is the
            // SD card.
            var installCamera = await WithChosenStorageAsync(camera);
            Assert.True(installCamera.IsStorageToUseSDCard);

            var result = await InstallAsync(installCamera);

            Assert.Empty(result.FailedCameras);
            Assert.StartsWith("ACC", camera.GetParameter("Time.POSIXTimeZone"));
            Assert.Equal("ntp.vendor.example", camera.GetParameter("Time.NTP.Server"));
            Assert.Equal("no", camera.GetParameter("Time.ObtainFromDHCP"));
            Assert.Equal("NTP", camera.GetParameter("Time.SyncSource"));
            Assert.True(camera.IsClockSet);
            // The install creates ACCAdmin in the admin group and gives both it and root the site
            // password.
            Assert.Equal("admin", camera.Users.Single(user => user.Name == "ACCAdmin").Group);
            Assert.Equal(SitePassword, camera.Users.Single(user => user.Name == "ACCAdmin").Password);
            Assert.Equal(SitePassword, camera.Users.Single(user => user.Name == "root").Password);
            Assert.Equal("no", camera.GetParameter("Layout.InitialSetup"));

            var profiles = StreamProfileNames(camera);
            Assert.Contains(profiles, name => name.StartsWith("ACC_High", StringComparison.Ordinal));
            Assert.Contains(profiles, name => name.StartsWith("ACC_Low", StringComparison.Ordinal));

            var rules = await RulesAsync(camera);
            // Exactly one LED rule is expected, and its action template has to be the LED control
            // one.
            var led = rules.Single(rule => rule.Name.StartsWith("ACC_LED", StringComparison.Ordinal));
            Assert.Contains("ledcontrol", led.Action.TemplateId);
            var recordings = rules.Where(rule => rule.Action is RecordingAction).ToList();
            // A motion recording rule has to exist and be enabled; for the continuous rule only
            // its presence is checked.
            Assert.Contains(recordings, rule => rule.Name.StartsWith("ACC_Motion", StringComparison.Ordinal) && rule.IsEnabled);
            Assert.Contains(recordings, rule => rule.Name.StartsWith("ACC_Continuous", StringComparison.Ordinal));
            // Every recording rule records to the SD card, matching the storage chosen above.
            Assert.All(recordings, rule => Assert.Equal("SD_DISK", ((RecordingAction)rule.Action).StorageId));
            // The last status reported is Done.
            Assert.Equal(InstallationStatus.Done, statuses.Last().Key);
        }

        [Fact]
        public async Task ACameraThatRefusesThePasswordIsReportedFailedAndTheOthersAreInstalled()
        {
            var refusing = network.Cameras[0];
            var accepting = network.Cameras[2];
            // Only this camera gets credentials it refuses; the other camera keeps its admin
            // credentials.
            var wrongPassword = InstallStepsTests.ToInstallCamera(refusing, new NetworkCredential("root", "not-the-password"));

            var result = await InstallAsync(wrongPassword, InstallStepsTests.ToInstallCamera(accepting));

            // Only the refusing camera fails; it gets no ACCAdmin, yet Done is still reported for
            // it, while the accepting camera is fully installed.
            Assert.Equal(refusing.SerialNumber, result.FailedCameras.Single().SerialNumber);
            Assert.DoesNotContain(refusing.Users, user => user.Name == "ACCAdmin");
            Assert.Equal(SitePassword, accepting.Users.Single(user => user.Name == "ACCAdmin").Password);
            Assert.Contains(new KeyValuePair<InstallationStatus, string>(InstallationStatus.Done, refusing.SerialNumber), statuses);
        }

        [Fact]
        public async Task TheSourcesOfOneDeviceRecordToTheNewShareThroughOneDiskAndOneLedRule()
        {
            var camera = network.Cameras[2];
            var share = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "camerapass");
            // Two install cameras for one device, with video source indexes 0 and 1, both pointing
            // at the same new share.
            var sources = Enumerable.Range(0, 2).Select(index => new InstallCamera(camera.Address, camera.Port, camera.SerialNumber,
                camera.AdminCredentials, index, camera.Model, true, false) { ShareToInstall = share }).ToArray();

            var result = await InstallAsync(sources);

            Assert.Empty(result.FailedCameras);
            // The two sources share one bound share on the camera and one LED rule named for the
            // network share, but each gets its own motion rule, hence two.
            Assert.True(camera.CameraShares.Single().IsBound);
            var rules = await RulesAsync(camera);
            Assert.Equal("ACC_LED_NetworkShare", rules.Single(rule => rule.Name.StartsWith("ACC_LED", StringComparison.Ordinal)).Name);
            var motion = rules.Where(rule => rule.Name.StartsWith("ACC_Motion", StringComparison.Ordinal)).ToList();
            Assert.Equal(2, motion.Count);
            Assert.All(rules.Where(rule => rule.Action is RecordingAction), rule => Assert.Equal("NetworkShare", ((RecordingAction)rule.Action).StorageId));
        }

        [Fact]
        public async Task ACameraWhoseShareRefusesItIsReportedFailed()
        {
            var camera = network.Cameras[0];
            var installCamera = InstallStepsTests.ToInstallCamera(camera);
            // The share's password is wrong, so binding fails and the camera gets no recording
            // rules.
            installCamera.ShareToInstall = new NetworkShareInfo("Recordings", network.Nas.Address, "Recordings", "camera", "wrong");

            var result = await InstallAsync(installCamera);

            Assert.Equal(camera.SerialNumber, result.FailedCameras.Single().SerialNumber);
            Assert.DoesNotContain(await RulesAsync(camera), rule => rule.Action is RecordingAction);
        }

        private async Task<InstallResult> InstallAsync(params InstallCamera[] cameras)
        {
            // An empty product list means no firmware is installed; the callback records every
            // status the install reports.
            return await program.Resolve<IInstallService>().InstallCamerasAsync(cameras, SitePassword, Enumerable.Empty<Product>(),
                (status, camera) => { lock (statuses) { statuses.Add(new KeyValuePair<InstallationStatus, string>(status, camera.SerialNumber)); } },
                CancellationToken.None);
        }

        /// <summary>The camera with the storage the setup wizard's storage page chooses for it, as the finish page installs it.</summary>
        private async Task<InstallCamera> WithChosenStorageAsync(StandInDevice camera)
        {
            // A single-source WizardCamera with video source 0 and the false flags, as the storage
            // page receives it.
            var wizardCamera = new WizardCamera(camera.Model, camera.Address, camera.Port, camera.SerialNumber, camera.AdminCredentials, 0,
                camera.Model, false, false, false, camera.Firmware, null, false);
            // The storage setup returns one entry per camera passed in, so Single takes this
            // camera's choice.
            var chosen = (await program.Resolve<IStorageSetupService>().RetrieveAndDetermineStorageSetupAsync(new[] { wizardCamera }, CancellationToken.None)).Single();
            // Only the chosen storage and share are copied from the wizard's result onto the
            // install camera.
            var installCamera = InstallStepsTests.ToInstallCamera(camera);
            installCamera.StorageToUse = chosen.StorageToUse;
            installCamera.ShareToInstall = chosen.ShareToInstall;
            return installCamera;
        }

        private static IList<string> StreamProfileNames(StandInDevice camera)
        {
            var names = new List<string>();
            // Reads StreamProfile.S0.Name, S1.Name and so on, stopping at the first index whose
            // name is null, so profile indexes are expected to be contiguous from 0.
            for (var i = 0; camera.GetParameter("StreamProfile.S" + i + ".Name") != null; i++)
            {
                names.Add(camera.GetParameter("StreamProfile.S" + i + ".Name"));
            }

            return names;
        }

        private async Task<IList<ActionRule>> RulesAsync(StandInDevice camera)
        {
            // Lists the camera's action rules through the same IActionRuleClient the program uses,
            // connecting with the camera's admin credentials.
            var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
            return await program.Resolve<IActionRuleClient>().ListActionRulesAsync(device, CancellationToken.None);
        }
    }
}
