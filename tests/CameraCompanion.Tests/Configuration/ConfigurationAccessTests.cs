using System.Threading.Tasks;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.Workspace;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.UI.Mvvm;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    /// <summary>
    /// The site page's switch that protects the configuration workspace with the site password (the navigation that asks
    /// for the password shows a dialog, a WPF type, so it is checked by the build).
    /// </summary>
    public class ConfigurationAccessTests
    {
        [Fact]
        public async Task ProtectingTheConfigurationIsKeptForTheSiteAndEndsWhenTheSitePasswordIsRemoved()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                program.AddToSite(network.Cameras[1]);
                var changePassword = program.Resolve<IChangePasswordService>();
                await changePassword.ChangePasswordAsync("site-secret");
                var page = program.Resolve<IConfigurationAccessControlViewModel>();
                ((ViewModelBase)page).OnLoaded();
                Assert.True(page.IsSitePasswordProtected);
                Assert.False(page.IsConfigurationProtected);

                page.IsConfigurationProtected = true;

                Assert.True(program.Resolve<IConfigurationAccess>().Value);
                // A newly resolved page reads the stored value, so the choice outlives the page
                // that set it.
                Assert.True(program.Resolve<IConfigurationAccessControlViewModel>().IsConfigurationProtected);

                // Going back to the default password counts as removing the site password, and
                // that turns the protection off as well.
                await changePassword.ChangePasswordAsync(DefaultCredentials.DefaultTelvonexPassword);

                Assert.False(page.IsSitePasswordProtected);
                Assert.False(page.IsConfigurationProtected);
                Assert.False(program.Resolve<IConfigurationAccess>().Value);
            }
        }
    }
}
