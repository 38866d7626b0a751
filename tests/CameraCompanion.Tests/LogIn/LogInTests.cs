using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.LogIn;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.Sites.LogIn;
using Common.Settings;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.LogIn
{
    /// <summary>
    /// Logging in to a site: the site password tried on the site's cameras on the stand-in network.
    /// </summary>
    public class LogInTests
    {
        [Fact]
        public async Task SiteCreatedIsLoggedIntoWithItsPasswordAndRefusedWithAnother()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                var camera = network.Cameras[0];
                // The site's password is the camera's administrator password, so logging in with
                // it should reach the camera as administrator.
                program.CreateSite("Shop", camera.AdminCredentials.Password, SiteProgram.Camera(camera));
                program.Start();

                // The second argument sets whether the password is saved; the later call passes
                // true, and SavePassword is then checked.
                var wrong = await program.Resolve<ILogInService>().LogInAsync("not-the-password", false, CancellationToken.None);

                Assert.Equal(LogInResult.InvalidCredentials, wrong);
                // A refused log-in loads no cameras.
                Assert.Empty(program.Resolve<ICameraService>().Cameras);

                var right = await program.Resolve<ILogInService>().LogInAsync(camera.AdminCredentials.Password, true, CancellationToken.None);

                Assert.Equal(LogInResult.Ok, right);
                var loggedIn = program.Resolve<ICameraService>().Cameras.Single();
                Assert.Equal(camera.SerialNumber, loggedIn.SerialNumber);
                // The camera is loaded with the user name and password it accepted.
                Assert.Equal(camera.AdminCredentials.UserName, loggedIn.Credentials.UserName);
                Assert.Equal(camera.AdminCredentials.Password, loggedIn.Credentials.Password);
                Assert.Equal(UserAccessLevel.Administrator, program.Resolve<ICurrentUserService>().CurrentUserAccessLevel);
                Assert.True(program.Resolve<IPasswordService>().SavePassword);
            }
        }

        [Fact]
        public async Task CameraMovedToAnotherAddressIsFoundByDiscoveryAndReachedThere()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                var camera = network.Cameras[1];
                // The site records the camera at a port nothing listens on, so the log-in must
                // find it at its real port through discovery.
                program.CreateSite("Shop", camera.AdminCredentials.Password, SiteProgram.Camera(camera, StandInProgram.FreePort()));
                program.Start();

                var result = await program.Resolve<ILogInService>().LogInAsync(camera.AdminCredentials.Password, false, CancellationToken.None);

                Assert.Equal(LogInResult.Ok, result);
                var loggedIn = program.Resolve<ICameraService>().Cameras.Single();
                // The loaded camera holds the port it was found at, not the one the site stored.
                Assert.Equal(camera.Port, loggedIn.Port);
            }
        }

        [Fact]
        public async Task CameraThatNoAddressReachesIsReportedAsNoContact()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network, discoveryTimeout: 1))
            {
                var camera = network.Cameras[0];
                // The camera is stored at a free port, together with the string passed here. With
                // discoveryTimeout 1, the test expects no address to reach the camera and
                // NoContact as the result.
                program.CreateSite("Shop", camera.AdminCredentials.Password, SiteProgram.Camera(camera, StandInProgram.FreePort(), "ACCC8E0F0F0F"));
                program.Start();

                var result = await program.Resolve<ILogInService>().LogInAsync(camera.AdminCredentials.Password, false, CancellationToken.None);

                Assert.Equal(LogInResult.NoContact, result);
                Assert.False(program.Resolve<ICameraService>().IsLoggedIn);
            }
        }

        [Fact]
        public async Task OneCameraThatAcceptsThePasswordLogsInToTheSiteWhateverTheOthersAnswer()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network, discoveryTimeout: 1))
            {
                var first = network.Cameras[0];
                // The site password is the first camera's operator password rather than an
                // administrator one.
                var operatorUser = first.Users.Single(user => user.Group == "operator");
                // Three cameras are entered: the first at its address, the second device, and the
                // first again at a free port with the given string. Log-in must succeed as long as
                // one camera accepts.
                program.CreateSite("Shop", operatorUser.Password, SiteProgram.Camera(first), SiteProgram.Camera(network.Cameras[1]), SiteProgram.Camera(first, StandInProgram.FreePort(), "ACCC8E0F0F0F"));
                program.Start();
                // Written after Start and before logging in, so the operator name is in place for
                // this log-in.
                program.Resolve<ISettingsService>().WriteSetting(program.Resolve<IOperatorUserNameSetting>(), operatorUser.Name);

                var result = await program.Resolve<ILogInService>().LogInAsync(operatorUser.Password, false, CancellationToken.None);

                Assert.Equal(LogInResult.Ok, result);
                // The camera accepted the operator user, so the access level is Operator.
                Assert.Equal(UserAccessLevel.Operator, program.Resolve<ICurrentUserService>().CurrentUserAccessLevel);
            }
        }

        [Fact]
        public async Task LogInCanceledIsReportedAsCanceledAndKeepsTheSiteLoggedOut()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                var camera = network.Cameras[0];
                program.CreateSite("Shop", camera.AdminCredentials.Password, SiteProgram.Camera(camera, StandInProgram.FreePort(), "ACCC8E0F0F0F"));
                program.Start();
                // The token cancels after 200 ms, and the expected result is Canceled rather than
                // NoContact.
                var cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(200));

                var result = await program.Resolve<ILogInService>().LogInAsync(camera.AdminCredentials.Password, false, cts.Token);

                Assert.Equal(LogInResult.Canceled, result);
                // Canceling leaves the camera service logged out.
                Assert.False(program.Resolve<ICameraService>().IsLoggedIn);
            }
        }
    }
}
