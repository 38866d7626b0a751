/*
 * Checks that logging out after a successful log-in with the first camera's administrator password
 * clears the password service, sets the current user's access level back to Unknown, marks the
 * camera service logged out and records that a log-out has happened.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.LogIn;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.LogIn;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.LogIn
{
    /// <summary>
    /// Logging out of a site logged in to on the stand-in network.
    /// </summary>
    public class LogOutTests
    {
        [Fact]
        public async Task LogOutForgetsThePasswordAndTheUserLevelAndLeavesTheSiteLoggedOut()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                var camera = network.Cameras[0];
                // The site's password is the camera's administrator password, so the log-in below
                // can succeed with that same password.
                program.CreateSite("Shop", camera.AdminCredentials.Password, SiteProgram.Camera(camera));
                // Start disposes the container the constructor built and builds a new one on the
                // same folder, so every service resolved from here on belongs to the restarted
                // program.
                program.Start();
                var result = await program.Resolve<ILogInService>().LogInAsync(camera.AdminCredentials.Password, false, CancellationToken.None);
                // A successful log-in is a precondition, so the checks below start from a
                // logged-in state.
                Assert.Equal(LogInResult.Ok, result);

                var logOut = program.Resolve<ILogOutService>();
                logOut.LogOut();

                Assert.Null(program.Resolve<IPasswordService>().Password);
                Assert.Equal(UserAccessLevel.Unknown, program.Resolve<ICurrentUserService>().CurrentUserAccessLevel);
                Assert.False(program.Resolve<ICameraService>().IsLoggedIn);
                // The flag is read from the same service instance that performed the log-out.
                Assert.True(logOut.HasLoggedOutAtLeastOnce);
            }
        }
    }
}
