/*
 * Tests each install step of the setup wizard on its own, against cameras from a StandInNetwork,
 * by resolving the step's interface from a WebServicesProgram hosted on a WebServices instance.
 * Field initialisers and the constructor give every test a newly started network, web services and
 * program, and Dispose releases them. A test sets up camera state with SetParameter or
 * AddFirmware, runs the step on a camera built by ToInstallCamera, and reads the result back from
 * the camera's parameters, users or firmware. The firmware tests sign in first, get the camera's
 * updateable Product from ProductAsync, and then call DownloadFirmwaresAsync before
 * InstallFirmwareAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Firmware.Private;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency;
using CameraCompanion.Tests.SignIn;
using DeviceStandIn;
using Telvonex.Web.Firmware;
using Xunit;

namespace CameraCompanion.Tests.SetupWizard.Install
{
    /// <summary>
    /// The rules of the install steps, each through the program's own step on a stand-in camera: the time a camera already
    /// has, the program's admin user on a camera that has one, the power-line frequency of the user's location, AAC audio,
    /// and the firmware upgrade from the firmware the maker's firmware service (the web services' folder) offers.
    /// </summary>
    public sealed class InstallStepsTests : IDisposable
    {
        /// <summary>
        /// The admin step must set this password on both the program's admin user and root; it
        /// differs from the "first-password" of the first run, so the assertions can show that the
        /// second run changed it.
        /// </summary>
        private const string SitePassword = "site-secret";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts on a freshly started
        /// network whose cameras carry no changes from other tests.
        /// </summary>
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly WebServices webServices = new WebServices();
        /// <summary>
        /// Assigned in the constructor because it is built from webServices, and a C# field
        /// initialiser cannot read another instance field.
        /// </summary>
        private readonly WebServicesProgram program;

        public InstallStepsTests()
        {
            program = new WebServicesProgram(WebServicesProgram.HostOf(webServices));
        }

        public void Dispose()
        {
            // Released in reverse order of creation: the program goes before the web services it
            // is hosted on, and the network goes last.
            program.Dispose();
            webServices.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task ACameraWithTheProgramsTimeZoneAndAnNtpServerKeepsThem()
        {
            var camera = network.Cameras[0];
            // All three time parameters are given values before the step runs, so the assertions
            // can show that the step rewrote none of them.
            camera.SetParameter("Time.POSIXTimeZone", "ACC-01:00:00ACC-02:00:00,M3.5.0/02:00:00,M10.5.0/03:00:00");
            camera.SetParameter("Time.NTP.Server", "10.0.0.5");
            camera.SetParameter("Time.ObtainFromDHCP", "yes");

            await program.Resolve<ITimeInstallation>().InstallTimeAsync(ToInstallCamera(camera));

            Assert.Equal("ACC-01:00:00ACC-02:00:00,M3.5.0/02:00:00,M10.5.0/03:00:00", camera.GetParameter("Time.POSIXTimeZone"));
            Assert.Equal("10.0.0.5", camera.GetParameter("Time.NTP.Server"));
            Assert.Equal("yes", camera.GetParameter("Time.ObtainFromDHCP"));
            // After the step the sync source reads NTP, and IsClockSet stays false, so the step
            // did not write the clock itself.
            Assert.Equal("NTP", camera.GetParameter("Time.SyncSource"));
            Assert.False(camera.IsClockSet);
        }

        [Fact]
        public async Task ACameraWithNameServersFromDhcpOrOfItsOwnKeepsThemAndOneThatRefusesThePasswordFails()
        {
            // Cameras[0] is used as the camera that takes its name servers from DHCP and
            // Cameras[2] as the one with its own server, which is the starting state the
            // assertions below expect.
            var fromDhcp = network.Cameras[0];
            var ownServer = network.Cameras[2];
            var dns = program.Resolve<IDnsInstallation>();

            await dns.InstallDnsAsync(ToInstallCamera(fromDhcp));
            await dns.InstallDnsAsync(ToInstallCamera(ownServer));

            Assert.Equal("yes", fromDhcp.GetParameter("Network.Resolver.ObtainFromDHCP"));
            // With DHCP the first name server stays empty, so the step wrote no fixed server onto
            // that camera.
            Assert.Equal(string.Empty, fromDhcp.GetParameter("Network.Resolver.NameServer1"));
            Assert.Equal("192.168.0.1", ownServer.GetParameter("Network.Resolver.NameServer1"));
            Assert.Equal(string.Empty, ownServer.GetParameter("Network.Resolver.NameServer2"));
            // Cameras[1] is reached as root with a wrong password, and the step reports the
            // refusal by throwing CameraInstallException instead of returning normally.
            await Assert.ThrowsAsync<CameraInstallException>(() =>
                dns.InstallDnsAsync(ToInstallCamera(network.Cameras[1], new NetworkCredential("root", "wrong"))));
        }

        [Fact]
        public async Task TheProgramsAdminUserAndRootGetTheSitePasswordWhenTheAdminUserExists()
        {
            var camera = network.Cameras[1];
            // The first run creates the admin user on Cameras[1] with "first-password", so the
            // second run finds that user already there.
            await program.Resolve<IUserInstallation>().InstallAdminAsync(ToInstallCamera(camera), "first-password");
            // From here on the camera is reached as the admin user itself, with the password the
            // first run gave it.
            var installedCamera = ToInstallCamera(camera, new NetworkCredential("ACCAdmin", "first-password"));

            // This second run, with the admin user already present, is the case under test: the
            // password must change to SitePassword.
            await program.Resolve<IUserInstallation>().InstallAdminAsync(installedCamera, SitePassword);

            Assert.Equal(SitePassword, camera.Users.Single(u => u.Name == "ACCAdmin").Password);
            Assert.Equal(SitePassword, camera.Users.Single(u => u.Name == "root").Password);
            // The viewer user keeps its own password, so the step changes only the admin user and
            // root.
            Assert.Equal("viewerpass", camera.Users.Single(u => u.Name == "viewer").Password);
        }

        [Fact]
        public async Task EachSourceCapturesAtThePowerLineFrequencyOfTheLocationAndOneWithBothIsLeftAlone()
        {
            var camera = network.Cameras[2];
            var service = program.Resolve<ICaptureFrequencyService>();
            // The same device is used for all three calls, so each call starts from the
            // frequencies the previous call left on the camera.
            var device = ToInstallCamera(camera).ToVapixDevice();

            await service.SetCaptureFrequencyAsync(device, 94); // Germany: 50 Hz
            Assert.Equal("50", camera.GetParameter("ImageSource.I0.Sensor.CaptureFrequency"));
            // The camera has the image sources I0 and I1, and the location's frequency is written
            // to each of them.
            Assert.Equal("50", camera.GetParameter("ImageSource.I1.Sensor.CaptureFrequency"));

            await service.SetCaptureFrequencyAsync(device, 122); // Japan: 50 Hz and 60 Hz
            // The value is still 50 from the previous call: a location with both frequencies
            // leaves the source as it was.
            Assert.Equal("50", camera.GetParameter("ImageSource.I0.Sensor.CaptureFrequency"));

            await service.SetCaptureFrequencyAsync(device, 244); // United States: 60 Hz
            Assert.Equal("60", camera.GetParameter("ImageSource.I0.Sensor.CaptureFrequency"));
            Assert.Equal("60", camera.GetParameter("ImageSource.I1.Sensor.CaptureFrequency"));
        }

        [Fact]
        public async Task AudioIsSetToAacOnlyWhereTheCameraHasIt()
        {
            var withAac = network.Cameras[1];
            var withoutAac = network.Cameras[0];

            await program.Resolve<IAudioInstallation>().InstallAudioAsync(ToInstallCamera(withAac));
            await program.Resolve<IAudioInstallation>().InstallAudioAsync(ToInstallCamera(withoutAac));

            // Cameras[1] offers AAC and is switched to it; Cameras[0] keeps g711, and its call
            // still completes without an exception.
            Assert.Equal("aac", withAac.GetParameter("AudioSource.A0.AudioEncoding"));
            Assert.Equal("g711", withoutAac.GetParameter("AudioSource.A0.AudioEncoding"));
        }

        [Fact]
        public async Task NewerFirmwareIsDownloadedOnceAndInstalledOnTheCamerasOfItsModel()
        {
            await program.SignInAsync(WebServices.Email, WebServices.Password);
            var camera = network.Cameras[0];
            // Two firmware files exist for the model, and the assertion below expects the newer
            // one, 10.2.0, to end up on the camera.
            AddFirmware(camera.Model, "9.80.3");
            AddFirmware(camera.Model, "10.2.0");
            var installCamera = ToInstallCamera(camera);
            var statuses = new List<InstallationStatus>();
            var firmware = program.Resolve<IFirmwareInstallation>();
            var product = await ProductAsync(camera);

            // Both calls add to one list in order: the download reports Download a single time,
            // then the install reports Upload and Restarting.
            await firmware.DownloadFirmwaresAsync(new[] { installCamera }, new[] { product }, (s, c) => statuses.Add(s), CancellationToken.None);
            await firmware.InstallFirmwareAsync(installCamera, product, (s, c) => statuses.Add(s), CancellationToken.None);

            Assert.Equal("10.2.0", camera.Firmware);
            Assert.Equal(new[] { InstallationStatus.Download, InstallationStatus.Upload, InstallationStatus.Restarting }, statuses);
        }

        [Fact]
        public async Task SkippedDownloadLeavesTheFirmwareAsItIs()
        {
            await program.SignInAsync(WebServices.Email, WebServices.Password);
            var camera = network.Cameras[1];
            AddFirmware(camera.Model, "99.1.0");
            var installCamera = ToInstallCamera(camera);
            var firmware = program.Resolve<IFirmwareInstallation>();
            var product = await ProductAsync(camera);
            // The token is created already cancelled, so both calls see the cancellation from
            // their start.
            var skipped = new CancellationToken(true);

            await firmware.DownloadFirmwaresAsync(new[] { installCamera }, new[] { product }, (s, c) => { }, skipped);
            await firmware.InstallFirmwareAsync(installCamera, product, (s, c) => { }, skipped);

            // NotEqual instead of an exact version, because the test only needs 99.1.0 not to have
            // been written to the camera.
            Assert.NotEqual("99.1.0", camera.Firmware);
        }

        [Fact]
        public async Task AFirmwareFileTheCameraRefusesFailsTheCamera()
        {
            await program.SignInAsync(WebServices.Email, WebServices.Password);
            var camera = network.Cameras[2];
            // The firmware is recorded first, so the last assertion can show that the failed
            // install left it unchanged.
            var before = camera.Firmware;
            // This header has M0000 where AddFirmware's default header puts the camera's model and
            // version.
            AddFirmware(camera.Model, "99.2.0", "TELVONEX-FIRMWARE M0000 99.2.0");
            var installCamera = ToInstallCamera(camera);
            var firmware = program.Resolve<IFirmwareInstallation>();
            var product = await ProductAsync(camera);
            // The download is expected to succeed; the failure is expected only when the file is
            // installed.
            await firmware.DownloadFirmwaresAsync(new[] { installCamera }, new[] { product }, (s, c) => { }, CancellationToken.None);

            await Assert.ThrowsAsync<CameraInstallException>(() => firmware.InstallFirmwareAsync(installCamera, product, (s, c) => { }, CancellationToken.None));

            Assert.Equal(before, camera.Firmware);
        }

        [Fact]
        public async Task ADownloadThatFailedOnTheDiskIsMadeAgainTheNextTime()
        {
            await program.SignInAsync(WebServices.Email, WebServices.Password);
            var camera = network.Cameras[1];
            AddFirmware(camera.Model, "99.3.0");
            var installCamera = ToInstallCamera(camera);
            var firmware = program.Resolve<IFirmwareInstallation>();
            var product = await ProductAsync(camera);
            // The path where the program keeps the product's firmware file; Single requires the
            // product to list exactly one firmware.
            var path = program.Resolve<IFirmwareFileOperations>().GetFirmwarePath(product.FirmwareList.Single(), product.Name);
            // The file is removed so that File.Exists at the end can only be true if the second
            // download writes it.
            File.Delete(path);

            // A folder where the download's part file goes fails the download; once it is gone, the next download is made.
            Directory.CreateDirectory(path + FirmwareFileOperations.PartSuffix);
            // Record.ExceptionAsync captures the failure instead of rethrowing it, so the blocking
            // folder can be removed before the exception type is checked.
            var failed = await Record.ExceptionAsync(() => firmware.DownloadFirmwaresAsync(new[] { installCamera }, new[] { product }, (s, c) => { }, CancellationToken.None));
            // The blocking folder is removed before the retry below, which needs the path free.
            Directory.Delete(path + FirmwareFileOperations.PartSuffix);
            // A part file cannot be written where a directory already stands, and the resulting
            // UnauthorizedAccessException reaches the caller unwrapped.
            Assert.IsType<UnauthorizedAccessException>(failed);

            // The retry downloads again instead of treating the failed attempt as done.
            await firmware.DownloadFirmwaresAsync(new[] { installCamera }, new[] { product }, (s, c) => { }, CancellationToken.None);
            Assert.True(File.Exists(path));
        }

        private async Task<Product> ProductAsync(StandInDevice camera)
        {
            // Built from the camera's own values, including its current firmware, so the firmware
            // list service can compare that version with the files AddFirmware placed.
            var wizardCamera = new WizardCamera(camera.Model, camera.Address, camera.Port, camera.SerialNumber, camera.AdminCredentials, 0,
                camera.Model, false, false, false, camera.Firmware, null, false);
            // Single requires exactly one updateable product for the one camera passed in.
            return (await program.Resolve<IFirmwareListService>().GetUpdateableProductsAsync(new[] { wizardCamera }, CancellationToken.None)).Single();
        }

        private void AddFirmware(string model, string version, string header = null)
        {
            // Files go under Firmware/<model> in the web services' folder, named <version>.bin.
            var folder = Path.Combine(webServices.Folder, "Firmware", model);
            Directory.CreateDirectory(folder);
            // The content is a header line, which by default holds the model and version, followed
            // by 100000 'x' characters as the body.
            File.WriteAllText(Path.Combine(folder, version + ".bin"), (header ?? "TELVONEX-FIRMWARE " + model + " " + version) + "\n" + new string('x', 100000));
        }

        /// <summary>
        /// Internal and static because the other install test classes call it too; credentials
        /// default to the camera's admin credentials and the video source to 0.
        /// </summary>
        internal static InstallCamera ToInstallCamera(StandInDevice camera, NetworkCredential credentials = null, int videoSourceIndex = 0)
        {
            return new InstallCamera(camera.Address, camera.Port, camera.SerialNumber, credentials ?? camera.AdminCredentials, videoSourceIndex,
                camera.Model, false, false);
        }
    }
}
