using System.Diagnostics;
using System.IO;
using System.Reflection;
using CameraCompanion.ApplicationWindow.About;
using CameraCompanion.Tests.Workspace;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.Menu
{
    public class AboutDialogTests
    {
        [Fact]
        public void AboutDialogShowsTheProgramsVersionAndCopyrightAndItsLicenceAgreementShipsBesideIt()
        {
            using (var program = new TestProgram())
            {
                var about = program.Resolve<IAboutDialogViewModel>();
                // GetEntryAssembly can return null, in which case the executing assembly's file is
                // read instead.
                var product = FileVersionInfo.GetVersionInfo((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);

                Assert.Equal("Product version number " + product.ProductVersion, about.VersionNumber);
                Assert.Equal(product.LegalCopyright, about.CopyrightText);
                Assert.True(File.Exists(Path.Combine(program.Resolve<IEntryAssemblyPath>().Value, "LicenseAgreement.rtf")));
            }
        }
    }
}
