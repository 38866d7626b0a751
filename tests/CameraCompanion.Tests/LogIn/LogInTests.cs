using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.LogIn;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.LogIn;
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
                program.CreateSite("Shop", camera.AdminCredentials.Password, camera);
                program.Start();

                var wrong = await program.Resolve<ILogInService>().LogInAsync("not-the-password", false, CancellationToken.None);

                Assert.Equal(LogInResult.InvalidCredentials, wrong);
                Assert.Empty(program.Resolve<ICameraService>().Cameras);

                var right = await program.Resolve<ILogInService>().LogInAsync(camera.AdminCredentials.Password, true, CancellationToken.None);

                Assert.Equal(LogInResult.Ok, right);
                var loggedIn = program.Resolve<ICameraService>().Cameras.Single();
                Assert.Equal(camera.SerialNumber, loggedIn.SerialNumber);
                Assert.Equal(camera.AdminCredentials.UserName, loggedIn.Credentials.UserName);
                Assert.Equal(camera.AdminCredentials.Password, loggedIn.Credentials.Password);
                Assert.Equal(UserAccessLevel.Administrator, program.Resolve<ICurrentUserService>().CurrentUserAccessLevel);
                Assert.True(program.Resolve<IPasswordService>().SavePassword);
            }
        }
    }
}
