using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.ApplicationStartup.AutoStart;
using CameraCompanion.LogIn;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.RemoteAccess.Private.TelvonexWebHostAddresses;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.LogIn;
using CameraCompanion.Tests.LogIn;
using CameraCompanion.Tests.SignIn;
using Common.Settings;
using DeviceStandIn;
using Telvonex.UI.Mvvm;
using Xunit;

namespace CameraCompanion.Tests.RemoteAccess
{
    /// <summary>
    /// The upgrade of the cameras' Remote Access ACAPs when a site is logged into: each camera's running ACAP reports its
    /// version to the maker's remote access service (the web services' folder), and one older than the package bundled for
    /// the camera's architecture (1.3) is replaced by it on the stand-in camera.
    /// </summary>
    public sealed class RemoteAccessUpgradeTests : IDisposable
    {
        private const string RemoteAccess = "RemoteAccess";

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly WebServices webServices = new WebServices();
        private readonly SiteProgram program;
        /// <summary>
        /// A certificate made for each test. It is stored as the site's application certificate
        /// when none is stored yet and is disposed with the test.
        /// </summary>
        private readonly X509Certificate2 applicationCertificate = NewApplicationCertificate();
        /// <summary>
        /// Set by CreateSite and used by every later log-in in the test.
        /// </summary>
        private string sitePassword;

        public RemoteAccessUpgradeTests()
        {
            program = new SiteProgram(network);
            // The cameras report their ACAP versions into this folder, which is where the upgrade
            // reads them.
            network.RemoteAccessFolder = webServices.Folder;
        }

        public void Dispose()
        {
            program.Dispose();
            applicationCertificate.Dispose();
            webServices.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task AnOlderAcapIsReplacedByTheBundledOneAndStarted()
        {
            var camera = network.Cameras[0];
            Assert.Equal("1.1.0", Acap(camera).Version);
            CreateSite(camera);
            var cameras = await LogInSignedInAsync();

            var result = await program.Resolve<IRemoteAccessUpgradeService>().UpgradeRemoteAccessAcapAsync(cameras, CancellationToken.None);

            Assert.Equal(RemoteAccessUpgradeResult.Ok, result);
            Assert.Equal("1.3.0", Acap(camera).Version);
            Assert.True(Acap(camera).IsRunning);
            // A finished upgrade records the program's major.minor version, so this version of the
            // program does not check the site again.
            Assert.Equal(ProgramVersion(), program.Resolve<IRemoteAccessSetting>().Value.LatestAccVersionRemoteAccessUpgraded);
        }

        [Fact]
        public async Task AnAcapOfTheBundledMajorVersionAndNoOlderMinorIsLeftAloneAndTheSiteIsNotCheckedAgain()
        {
            var camera = network.Cameras[0];
            // 1.4.0 has the bundled major version and a minor above 3, so there is nothing to
            // replace.
            camera.SetApplication(RemoteAccess, "1.4.0", "armv7hf", true);
            CreateSite(camera);
            var cameras = await LogInSignedInAsync();

            var result = await program.Resolve<IRemoteAccessUpgradeService>().UpgradeRemoteAccessAcapAsync(cameras, CancellationToken.None);

            Assert.Equal(RemoteAccessUpgradeResult.Ok, result);
            Assert.Equal("1.4.0", Acap(camera).Version);

            // The site is up to date for this version of the program, also when it starts again: an older ACAP found
            // later is left to the remote access page.
            camera.SetApplication(RemoteAccess, "1.1.0", "armv7hf", true);
            // After logging in again, the recorded version is still this program's, so the ACAP
            // now at 1.1.0 is not touched below.
            cameras = await LogInSignedInAsync();
            Assert.Equal(ProgramVersion(), program.Resolve<IRemoteAccessSetting>().Value.LatestAccVersionRemoteAccessUpgraded);

            result = await program.Resolve<IRemoteAccessUpgradeService>().UpgradeRemoteAccessAcapAsync(cameras, CancellationToken.None);

            Assert.Equal(RemoteAccessUpgradeResult.Ok, result);
            Assert.Equal("1.1.0", Acap(camera).Version);
        }

        [Fact]
        public async Task AnAcapOfANewerMajorVersionThanTheBundledOneAsksForAProgramUpgrade()
        {
            var camera = network.Cameras[0];
            // A major version above the bundled 1.x cannot be replaced: the result asks for a
            // newer program and the setting stays unset.
            camera.SetApplication(RemoteAccess, "2.0.0", "armv7hf", true);
            CreateSite(camera);
            var cameras = await LogInSignedInAsync();

            var result = await program.Resolve<IRemoteAccessUpgradeService>().UpgradeRemoteAccessAcapAsync(cameras, CancellationToken.None);

            Assert.Equal(RemoteAccessUpgradeResult.ClientUpgradeNeeded, result);
            Assert.Equal("2.0.0", Acap(camera).Version);
            Assert.Null(program.Resolve<IRemoteAccessSetting>().Value);
        }

        [Fact]
        public async Task AnAcapOnACameraWithoutABundledPackageIsNotUpgradedAndTheSiteIsCheckedAgainAtTheNextLogIn()
        {
            var camera = network.Cameras[2];
            // No package is bundled for this architecture.
            Assert.Equal("mips", camera.GetParameter("Properties.System.Architecture"));
            camera.SetApplication(RemoteAccess, "1.1.0", "mips", true);
            CreateSite(camera);
            var cameras = await LogInSignedInAsync();

            var result = await program.Resolve<IRemoteAccessUpgradeService>().UpgradeRemoteAccessAcapAsync(cameras, CancellationToken.None);

            // A camera on the local network: the log-in goes on, the site is not marked up to date.
            Assert.Equal(RemoteAccessUpgradeResult.Ok, result);
            Assert.Equal("1.1.0", Acap(camera).Version);
            // The site is not marked up to date, so the next log-in checks it again.
            Assert.Null(program.Resolve<IRemoteAccessSetting>().Value);
        }

        [Fact]
        public async Task AStoppedAcapOrOneThatHasNotReportedItsVersionIsNotUpgraded()
        {
            var stopped = network.Cameras[0];
            stopped.SetApplication(RemoteAccess, "1.1.0", "armv7hf", false);
            var silent = network.Cameras[1];
            // With the folder cleared before its ACAP is set, the second camera never reports a
            // version. The first camera's ACAP is stopped. Neither is upgraded.
            network.RemoteAccessFolder = null;
            silent.SetApplication(RemoteAccess, "1.1.0", "aarch64", true);
            CreateSite(stopped, silent);
            var cameras = await LogInSignedInAsync();

            var result = await program.Resolve<IRemoteAccessUpgradeService>().UpgradeRemoteAccessAcapAsync(cameras, CancellationToken.None);

            Assert.Equal(RemoteAccessUpgradeResult.Ok, result);
            Assert.Equal("1.1.0", Acap(stopped).Version);
            Assert.False(Acap(stopped).IsRunning);
            Assert.Equal("1.1.0", Acap(silent).Version);
        }

        [Fact]
        public async Task NothingIsUpgradedWhenNotSignedInWithTheMakersAccount()
        {
            var camera = network.Cameras[0];
            // Logs in without LogInSignedInAsync, so there is no sign-in with the maker's account
            // and no stored certificate, and the upgrade changes nothing.
            program.CreateSite("Shop", camera.AdminCredentials.Password, SiteProgram.Camera(camera));
            program.Start();
            Assert.Equal(LogInResult.Ok, await program.Resolve<ILogInService>().LogInAsync(camera.AdminCredentials.Password, false, CancellationToken.None));

            var result = await program.Resolve<IRemoteAccessUpgradeService>().UpgradeRemoteAccessAcapAsync(
                program.Resolve<ICameraService>().Cameras, CancellationToken.None);

            Assert.Equal(RemoteAccessUpgradeResult.Ok, result);
            Assert.Equal("1.1.0", Acap(camera).Version);
            Assert.Null(program.Resolve<IRemoteAccessSetting>().Value);
        }

        [Fact]
        public void TheContainerMakesTheRemoteAccessUpgradeAndTheOtherServicesTheLogInPageTakes()
        {
            // The content selector hands the page its actions; the view service and what takes it (the site limit, the log-in
            // warning dialog, the import and site selection pages, the command manager) load WPF, which the test host lacks.
            var container = program.Container;

            // Only resolution is checked here; none of the services is called.
            Assert.IsType<RemoteAccessUpgradeService>(container.Resolve<IRemoteAccessUpgradeService>());
            foreach (var service in new[]
                     {
                         typeof(ILogInService), typeof(ISiteService), typeof(IStartInFullScreenSetting),
                         typeof(ILogOutService), typeof(IPasswordService), typeof(ITimeSource), typeof(ICameraService)
                     })
            {
                Assert.NotNull(container.Resolve(service));
            }
        }

        /// <summary>
        /// Creates a site of the cameras, as the setup wizard does.
        /// </summary>
        private void CreateSite(params StandInDevice[] cameras)
        {
            // The first camera's admin password becomes the site's password, which
            // LogInSignedInAsync logs in with.
            sitePassword = cameras[0].AdminCredentials.Password;
            program.CreateSite("Shop", sitePassword, cameras.Select(c => SiteProgram.Camera(c)).ToArray());
        }

        /// <summary>
        /// Starts the program again, logs in to the site, signs in with the maker's account and stores the site's application
        /// certificate, as setting up remote access on the site did; returns the site's cameras.
        /// </summary>
        private async Task<Camera[]> LogInSignedInAsync()
        {
            program.Start();
            var logIn = await program.Resolve<ILogInService>().LogInAsync(sitePassword, false, CancellationToken.None);
            Assert.Equal(LogInResult.Ok, logIn);

            // The web services' host list points at the test web services before signing in, so
            // the sign-in goes there.
            var hosts = new WebServiceHosts { TelvonexWebServiceHosts = new SerializableList<string> { List = { WebServicesProgram.HostOf(webServices) } } };
            program.Resolve<ISettingsService>().WriteSetting(program.Resolve<ITelvonexWebServicesSetting>(), hosts);
            await WebServicesProgram.SignInAsync(program.Container, WebServices.Email, WebServices.Password);
            var certificates = program.Resolve<ICertificateDataService>();
            // Stored only once: a second log-in in the same test finds the certificate already
            // stored.
            if ((await certificates.GetStoredCertificatesAsync(CancellationToken.None)).ApplicationCertificate == null)
            {
                await certificates.SaveApplicationCertificateAsync(applicationCertificate, CancellationToken.None);
            }

            return program.Resolve<ICameraService>().Cameras.ToArray();
        }

        private static StandInApplication Acap(StandInDevice camera)
        {
            return camera.Applications.Single(application => application.Name == RemoteAccess);
        }

        private static Version ProgramVersion()
        {
            // Only major and minor are compared with the setting, so build and revision are
            // dropped.
            var version = typeof(IRemoteAccessUpgradeService).Assembly.GetName().Version;
            return new Version(version.Major, version.Minor);
        }

        private static X509Certificate2 NewApplicationCertificate()
        {
            // A throwaway self-signed certificate, valid from a day before now, so a small clock
            // difference does not make it not yet valid.
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=Telvonex", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            }
        }
    }
}
