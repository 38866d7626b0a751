/*
 * Each test builds its own devices file, StandInNetwork, WebServices and SiteProgram in the
 * constructor and removes them in Dispose. The network's RemoteAccessFolder is pointed at the web
 * services' folder. The helpers create a site, log in and sign in. The tests then drive the
 * program's install, status, backup and start/stop services and read the results from the
 * StandInDevice and from JSON files in that folder. The cases follow the application from a first
 * setup to an already set-up camera, refusals without sign-in or without a bundled package, and
 * setups that cannot reach the camera or are refused. The setup protocol's message framing and the
 * password generator are also checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Acap;
using CameraCompanion.RemoteAccess.Acap.Private;
using CameraCompanion.RemoteAccess.Acap.Private.Net;
using CameraCompanion.RemoteAccess.Acap.Private.Net.Security;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.LogIn;
using CameraCompanion.Sites.LogIn;
using CameraCompanion.RemoteAccess.Private.TelvonexWebHostAddresses;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.Tests.LogIn;
using CameraCompanion.Tests.SetupWizard.Install;
using CameraCompanion.Tests.Devices;
using CameraCompanion.Tests.SignIn;
using Common.Settings;
using DeviceStandIn;
using Telvonex.Vapix;
using Xunit;

namespace CameraCompanion.Tests.RemoteAccess
{
    /// <summary>
    /// The Remote Access ACAP installed, started, set up over its setup protocol and stopped on a stand-in camera, as the
    /// remote-access page does it. The ACAP's setup server listens on the port the program names (2902) at the camera's
    /// address, so each camera here stands at a loopback address of its own, chosen at random for each test: parallel test
    /// runs do not meet on that port.
    /// </summary>
    public sealed class RemoteAccessSetupTests : IDisposable
    {
        /// <summary>
        /// The application name searched for in a camera's Applications list.
        /// </summary>
        private const string RemoteAccess = "RemoteAccess";
        /// <summary>
        /// The camera parameter the tests read back: "1" once setup has been done, "0" while the
        /// application still waits for it.
        /// </summary>
        private const string OneTimeSetup = "RemoteAccess.OneTimeSetup";

        /// <summary>
        /// A devices file of this test's own, deleted in Dispose.
        /// </summary>
        private readonly string devicesFile = StandInProgram.DevicesOfTheirOwn();
        private readonly StandInNetwork network;
        private readonly WebServices webServices = new WebServices();
        private readonly SiteProgram program;

        public RemoteAccessSetupTests()
        {
            // Started before the program, which is built on the network.
            network = StandInNetwork.Start(devicesFile);
            program = new SiteProgram(network);
            network.RemoteAccessFolder = webServices.Folder;
        }

        public void Dispose()
        {
            // The program goes first because it was built on the network and web services; the
            // devices file is deleted last, once nothing built from it remains.
            program.Dispose();
            webServices.Dispose();
            network.Dispose();
            File.Delete(devicesFile);
        }

        [Fact]
        public async Task TheAcapIsInstalledStartedAndSetUpOnACameraBacksUpAndIsStopped()
        {
            // This camera starts without the application. The camera at index 0 already carries a
            // set-up 1.1.0, and the one at index 2 has no package bundled for it.
            var standIn = network.Cameras[1];
            Assert.DoesNotContain(standIn.Applications, a => a.Name == RemoteAccess);
            var camera = await LogInSignedInAsync(standIn);

            var result = await program.Resolve<IAcapInstallService>().InstallConfigureAcapAsync(camera, CancellationToken.None);

            Assert.Equal(RemoteAccessInstallationResult.Successfully, result);
            // 1.3.0 is the version an install puts on, set apart from the 1.1.0 already on the
            // camera at index 0.
            Assert.Equal("1.3.0", Acap(standIn).Version);
            Assert.True(Acap(standIn).IsRunning);
            Assert.Equal("1", standIn.GetParameter(OneTimeSetup));

            // What the setup gave the ACAP, read back from the camera: the web services' salt and addresses, the OAuth
            // credentials the web services handed out to this camera's user, and the application certificate kept for the site.
            var setup = standIn.RemoteAccessSetup;
            // The salt the camera got must equal the one the web services stored in
            // Cryptography/Salt.json.
            Assert.Equal(StoredValue(Path.Combine("Cryptography", "Salt.json"), "Value"), setup.Salt);
            // Each address is turned into a Uri and read back as AbsoluteUri, so a difference in
            // form alone, such as a missing trailing slash, does not fail the comparison.
            Assert.Equal(new[] { WebServicesProgram.HostOf(webServices) }, setup.Addresses.Select(a => new Uri(a).AbsoluteUri));
            // Single also asserts that exactly one device credential file was handed out.
            var handedOut = Directory.GetFiles(Path.Combine(webServices.Folder, "OAuth", "Devices")).Select(Json).Single();
            Assert.Equal(standIn.SerialNumber, handedOut["SerialNumber"].GetValue<string>());
            Assert.Equal(handedOut["Token"].GetValue<string>(), setup.Token);
            Assert.Equal(handedOut["Secret"].GetValue<string>(), setup.Secret);
            // The user file is named by the camera's serial number; its password must be the one
            // the camera was given, and its account the signed-in email.
            var user = Json(Path.Combine(webServices.Folder, "Unil", standIn.SerialNumber + ".json"));
            Assert.Equal(setup.Password, user["Password"].GetValue<string>());
            Assert.Equal(WebServices.Email, user["Account"].GetValue<string>());
            // The same application certificate thumbprint must appear in the stored certificates,
            // in the setup and from the application certificate service.
            var stored = await program.Resolve<ICertificateDataService>().GetStoredCertificatesAsync(CancellationToken.None);
            Assert.Equal(stored.ApplicationCertificate.Thumbprint, setup.ApplicationCertificate);
            Assert.Equal(stored.ApplicationCertificate.Thumbprint,
                (await program.Resolve<IApplicationCertificateService>().GetApplicationCertificateAsync(CancellationToken.None)).Thumbprint);
            Assert.Equal(AcapStatus.Running, await program.Resolve<IAcapStatusService>().GetStatusAsync(camera, CancellationToken.None));

            // Set up and running, the ACAP makes a backup when asked.
            Assert.Equal(AcapBackupRequestResult.Ok, await program.Resolve<IAcapBackupService>().RequestBackupAsync(camera, CancellationToken.None));
            // The device counts backups, so exactly one request reached it.
            Assert.Equal(1, standIn.RemoteAccessBackups);

            // The start/stop service takes a Vapix device rather than a Camera, hence
            // ToVapixDevice.
            var stop = await program.Resolve<IAcapStartStopService>().StopAsync(camera.ToVapixDevice(), CancellationToken.None);

            Assert.Equal(AcapStatus.Stopped, stop);
            Assert.False(Acap(standIn).IsRunning);
            Assert.Equal(AcapStatus.Stopped, await program.Resolve<IAcapStatusService>().GetStatusAsync(camera, CancellationToken.None));
            // A stopped application's backup request fails, and the counter stays at one.
            Assert.Equal(AcapBackupRequestResult.Failed, await program.Resolve<IAcapBackupService>().RequestBackupAsync(camera, CancellationToken.None));
            Assert.Equal(1, standIn.RemoteAccessBackups);

            // Set up once: started again, it is not set up a second time.
            Assert.Equal(AcapStatus.Started, await program.Resolve<IAcapStartStopService>().StartAsync(camera.ToVapixDevice(), CancellationToken.None));
            // The parameter is still "1", so the install answers AlreadyInstalled and no second
            // setup follows.
            Assert.Equal(RemoteAccessInstallationResult.AlreadyInstalled,
                await program.Resolve<IAcapInstallService>().InstallConfigureAcapAsync(camera, CancellationToken.None));
        }

        [Fact]
        public async Task NothingIsInstalledWithoutSignInOrOnACameraWithoutABundledPackage()
        {
            var standIn = network.Cameras[1];
            // The site's password is the first camera's admin password, which the log-in below
            // then uses. The site holds a second camera for the unsupported case.
            program.CreateSite("Shop", standIn.AdminCredentials.Password, SiteProgram.Camera(standIn), SiteProgram.Camera(network.Cameras[2]));
            Assert.Equal(LogInResult.Ok, await program.Resolve<ILogInService>().LogInAsync(standIn.AdminCredentials.Password, false, CancellationToken.None));
            var cameras = program.Resolve<ICameraService>().Cameras.ToList();

            // Logged in to the site but not yet signed in to the web services, so the install
            // fails and nothing is put on the camera.
            var notSignedIn = await program.Resolve<IAcapInstallService>().InstallConfigureAcapAsync(cameras.Single(c => c.SerialNumber == standIn.SerialNumber), CancellationToken.None);

            Assert.Equal(RemoteAccessInstallationResult.Failed, notSignedIn);
            Assert.DoesNotContain(standIn.Applications, a => a.Name == RemoteAccess);

            await SignInAsync();
            // The camera at index 2, which has no bundled package, so after sign-in the answer is
            // NotSupported rather than Failed.
            var mips = network.Cameras[2];
            var unsupported = await program.Resolve<IAcapInstallService>().InstallConfigureAcapAsync(cameras.Single(c => c.SerialNumber == mips.SerialNumber), CancellationToken.None);

            Assert.Equal(RemoteAccessInstallationResult.NotSupported, unsupported);
            Assert.DoesNotContain(mips.Applications, a => a.Name == RemoteAccess);
        }

        [Fact]
        public async Task AnAcapSetUpBeforeIsLeftAsItIs()
        {
            // Set up before the test starts, as the devices file gives it.
            var standIn = network.Cameras[0];
            Assert.Equal("1", standIn.GetParameter(OneTimeSetup));
            var camera = await LogInSignedInAsync(standIn);

            var result = await program.Resolve<IAcapInstallService>().InstallConfigureAcapAsync(camera, CancellationToken.None);

            Assert.Equal(RemoteAccessInstallationResult.AlreadyInstalled, result);
            // The older version stays and no setup data is written, so an already set-up
            // application is not upgraded.
            Assert.Equal("1.1.0", Acap(standIn).Version);
            Assert.Null(standIn.RemoteAccessSetup);
        }

        [Fact]
        public async Task TheInstallStepPutsAFreshRemoteAccessAcapOnTheCameraAndSetsItUpOnlyWhenSignedIn()
        {
            var standIn = network.Cameras[0];
            // The setup wizard's install step takes its own camera type, converted from the
            // device.
            var camera = InstallStepsTests.ToInstallCamera(standIn);
            var installation = program.Resolve<IRemoteAccessInstallation>();

            // Not yet signed in, so the test expects the camera to keep its 1.1.0 and no setup.
            await installation.InstallRemoteAccessAsync(camera, "site-secret", CancellationToken.None);
            Assert.Equal("1.1.0", Acap(standIn).Version);

            await SignInAsync();
            // Signed in now, so the same call replaces the application with 1.3.0, starts it and
            // sets it up.
            await installation.InstallRemoteAccessAsync(camera, "site-secret", CancellationToken.None);

            Assert.Equal("1.3.0", Acap(standIn).Version);
            Assert.True(Acap(standIn).IsRunning);
            Assert.Equal("1", standIn.GetParameter(OneTimeSetup));
            var user = Json(Path.Combine(webServices.Folder, "Unil", standIn.SerialNumber + ".json"));
            Assert.Equal(standIn.RemoteAccessSetup.Password, user["Password"].GetValue<string>());
        }

        [Fact]
        public async Task ASetupThatCannotReachTheAcapFailsAndTheAcapKeepsWaiting()
        {
            var standIn = network.Cameras[1];

            // Something else holds the setup port at the camera's address: it takes the connection and closes it.
            var other = new TcpListener(IPAddress.Parse(standIn.Address), 2902);
            other.Start();
            var closer = Task.Run(async () =>
            {
                using (var client = await other.AcceptTcpClientAsync())
                {
                }
            });
            try
            {
                var camera = await LogInSignedInAsync(standIn);

                var result = await program.Resolve<IAcapInstallService>().InstallConfigureAcapAsync(camera, CancellationToken.None);

                Assert.Equal(RemoteAccessInstallationResult.Failed, result);
                Assert.True(Acap(standIn).IsRunning);
                // The application kept running but never got its setup, and no Unil folder means
                // no user was made on the web services.
                Assert.Equal("0", standIn.GetParameter(OneTimeSetup));
                Assert.Null(standIn.RemoteAccessSetup);
                Assert.False(Directory.Exists(Path.Combine(webServices.Folder, "Unil")));
                // Awaiting the task confirms the connection really was taken, and surfaces any
                // exception from the accept.
                await closer;
            }
            finally
            {
                // Stops the listener even if an assertion failed, which frees the port.
                other.Stop();
            }
        }

        [Fact]
        public async Task TheSetupIsRefusedByTheWebServicesWhenTheAccountIsClosed()
        {
            var standIn = network.Cameras[1];
            var camera = await LogInSignedInAsync(standIn);
            // Fetched while the account still exists, so the certificate is in place before the
            // account goes.
            await program.Resolve<IApplicationCertificateService>().GetApplicationCertificateAsync(CancellationToken.None);
            // Deleting the account's file is how the test closes the account.
            File.Delete(Path.Combine(webServices.Folder, "Accounts", WebServices.Email + ".json"));

            var result = await program.Resolve<IAcapInstallService>().InstallConfigureAcapAsync(camera, CancellationToken.None);

            // The camera took the salt, addresses and password, but no credentials: it still waits for its setup.
            Assert.Equal(RemoteAccessInstallationResult.Failed, result);
            // The salt step went through, which is why the salt file exists while no user was
            // created.
            Assert.True(File.Exists(Path.Combine(webServices.Folder, "Cryptography", "Salt.json")));
            Assert.False(Directory.Exists(Path.Combine(webServices.Folder, "Unil")));
            Assert.Equal("0", standIn.GetParameter(OneTimeSetup));
            Assert.Null(standIn.RemoteAccessSetup);
        }

        [Fact]
        public async Task ASetupMessageIsItsOperationItsLengthAndItsTextAndAnAnswerMustBeWholeAndKnown()
        {
            // The container's wrapper factory turns plain MemoryStreams into the streams the
            // writer and reader take.
            var wrap = program.Resolve<Func<Stream, IStreamWrapper>>();
            var written = new MemoryStream();
            await program.Resolve<IMessageWriter>().WriteAsync(new SetupRequest(AcapRequestType.SetSalt, "så"), wrap(written), CancellationToken.None);
            // As the test's name says, the operation comes first, then a length, then the text.
            // The length here is 3, matching the three text bytes, although the text has two
            // characters.
            Assert.Equal(new byte[] { 0, 0, 0, 5, 0, 0, 0, 3, (byte)'s', 0xC3, 0xA5 }, written.ToArray());

            var reader = program.Resolve<IMessageReader>();
            // The code read first selects the response code, and the body is the number of bytes
            // the length names.
            var answer = await reader.ReadAsync(wrap(new MemoryStream(new byte[] { 0, 0, 0, 1, 0, 0, 0, 2, 7, 9 })), CancellationToken.None);
            Assert.Equal(ResponseCode.ConfigurationReceived, answer.ResponseCode);
            Assert.Equal(new byte[] { 7, 9 }, answer.RawMessage);
            // A zero length is a whole answer with an empty body.
            Assert.Equal(ResponseCode.Error, (await reader.ReadAsync(wrap(new MemoryStream(new byte[] { 0, 0, 0, 2, 0, 0, 0, 0 })), CancellationToken.None)).ResponseCode);

            // Refused in turn: an answer code the reader does not know, a body shorter than its
            // length, and a length of four 0xFF bytes with no body.
            await Assert.ThrowsAsync<RemoteAccessSetupException>(() => reader.ReadAsync(wrap(new MemoryStream(new byte[] { 0, 0, 0, 9, 0, 0, 0, 0 })), CancellationToken.None));
            await Assert.ThrowsAsync<RemoteAccessSetupException>(() => reader.ReadAsync(wrap(new MemoryStream(new byte[] { 0, 0, 0, 1, 0, 0, 0, 4, 1 })), CancellationToken.None));
            await Assert.ThrowsAsync<RemoteAccessSetupException>(() => reader.ReadAsync(wrap(new MemoryStream(new byte[] { 0, 0, 0, 1, 0xFF, 0xFF, 0xFF, 0xFF })), CancellationToken.None));
        }

        [Fact]
        public void EachSetupGetsANewPasswordAndSalt()
        {
            // Two calls on the same generator must differ in both password and salt.
            var generator = program.Resolve<IPasswordGenerator>();

            var first = generator.GeneratePassword();
            var second = generator.GeneratePassword();

            Assert.NotEqual(first.Password, second.Password);
            Assert.NotEqual(first.Salt, second.Salt);
            // ToString joins both parts in this Password=…&Salt=… form.
            Assert.Equal("Password=" + first.Password + "&Salt=" + first.Salt, first.ToString());
        }

        private async Task<Camera> LogInSignedInAsync(StandInDevice standIn)
        {
            // The site holds only this camera, so Cameras.Single below finds it. The camera's
            // admin password doubles as the site password used for the log-in.
            program.CreateSite("Shop", standIn.AdminCredentials.Password, SiteProgram.Camera(standIn));
            Assert.Equal(LogInResult.Ok, await program.Resolve<ILogInService>().LogInAsync(standIn.AdminCredentials.Password, false, CancellationToken.None));
            await SignInAsync();
            return program.Resolve<ICameraService>().Cameras.Single();
        }

        private async Task SignInAsync()
        {
            // Points the program at this test's web services through the hosts setting before
            // signing in.
            var hosts = new WebServiceHosts { TelvonexWebServiceHosts = new SerializableList<string> { List = { WebServicesProgram.HostOf(webServices) } } };
            program.Resolve<ISettingsService>().WriteSetting(program.Resolve<ITelvonexWebServicesSetting>(), hosts);
            await WebServicesProgram.SignInAsync(program.Container, WebServices.Email, WebServices.Password);
        }

        private string StoredValue(string relativePath, string name)
        {
            // Reads one string property from a JSON file under the web services' folder.
            return Json(Path.Combine(webServices.Folder, relativePath))[name].GetValue<string>();
        }

        private static JsonNode Json(string file)
        {
            return JsonNode.Parse(File.ReadAllText(file));
        }

        private static StandInApplication Acap(StandInDevice camera)
        {
            // Single fails the test if the application is missing or listed twice.
            return camera.Applications.Single(application => application.Name == RemoteAccess);
        }
    }
}
