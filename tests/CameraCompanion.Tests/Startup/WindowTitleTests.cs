/*
 * Starts a StandInNetwork and a SiteProgram with one site named Shop, then checks through
 * ITitleService that the main window's title starts with the product name alone before log-in and
 * with the product name and " - Shop" after it.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.ApplicationWindow.Private;
using CameraCompanion.LogIn;
using CameraCompanion.Sites.LogIn;
using CameraCompanion.Tests.LogIn;
using Common.Settings;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Startup
{
    /// <summary>
    /// The main window's title before and after logging in to a site on the stand-in network.
    /// </summary>
    public class WindowTitleTests
    {
        [Fact]
        public async Task TitleIsTheProductNameBeforeLogInAndNamesTheSiteOnceLoggedIn()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new SiteProgram(network))
            {
                var camera = network.Cameras[0];
                // The site's password is the camera's admin password, the one LogInAsync is given
                // below.
                program.CreateSite("Shop", camera.AdminCredentials.Password, SiteProgram.Camera(camera));
                program.Start();
                var productName = program.Resolve<IProductNameSetting>().Value;
                var title = program.Resolve<ITitleService>();

                // Kept as a string before logging in, since title.Title is read again afterwards
                // and should have changed.
                var beforeLogIn = title.Title;
                var result = await program.Resolve<ILogInService>().LogInAsync(camera.AdminCredentials.Password, false, CancellationToken.None);

                Assert.Equal(LogInResult.Ok, result);
                Assert.StartsWith(productName, beforeLogIn);
                Assert.DoesNotContain("Shop", beforeLogIn);
                Assert.StartsWith(productName + " - Shop", title.Title);
            }
        }
    }
}
