/*
 * Each test builds the program's Autofac container through LogIn, which points both data-path
 * settings at the test's own folder, makes sure a current site exists, sets the site password,
 * logs in as administrator and opens the camera list. Most tests then dispose that container and
 * call LogIn again over the same folder. What the second container sees must therefore have gone
 * through the saved settings files, not memory. Cameras compared with Assert.Equal match on Id
 * alone, as the last test shows, so AssertSame checks the other stored fields one by one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.InternetSites;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.Cameras
{
    /// <summary>
    /// The current site's camera list, built as the program builds it. The application and site settings go to a
    /// folder of the test instead of the machine's application data folder.
    /// </summary>
    public sealed class CameraListTests : IDisposable
    {
        /// <summary>
        /// Set as the site password in LogIn and expected back as the password of cameras read from
        /// the site, although NewCamera gives cameras empty credentials.
        /// </summary>
        private const string SitePassword = "site-pass";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own GUID-named folder
        /// and no settings are shared between tests.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-cameras-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Directory.Delete throws when the folder is missing, hence the check; the recursive
            // flag removes the settings files inside.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CamerasAddedToTheCurrentSiteAreFoundThereByANewContainer()
        {
            var first = NewCamera("ACCC8E000001", "Entrance", "127.0.0.1", 8081, 0);
            var second = NewCamera("ACCC8E000002", "Yard", "127.0.0.1", 8082, 1);
            // The first container is disposed before the second is built, so the second can only
            // find the cameras in the site's saved settings.
            using (var container = LogIn())
            {
                container.Resolve<ICameraService>().AddRange(new[] { first, second });
            }

            using (var container = LogIn())
            {
                var cameras = container.Resolve<ICameraService>().Cameras.ToList();

                // Equality here is by camera Id, so this checks order and identity only; the
                // AssertSame calls check the remaining fields.
                Assert.Equal(new[] { first, second }, cameras);
                AssertSame(first, cameras[0]);
                AssertSame(second, cameras[1]);
                // The cameras were added with empty credentials, so user name and password here
                // come from the site: the administrator name and the password set in LogIn.
                Assert.Equal("ACCAdmin", cameras[0].Credentials.UserName);
                Assert.Equal(SitePassword, cameras[0].Credentials.Password);
            }
        }

        [Fact]
        public void CamerasAreHiddenWhileNoUserIsLoggedIn()
        {
            using (var container = LogIn())
            {
                var service = container.Resolve<ICameraService>();
                service.AddRange(new[] { NewCamera("ACCC8E000001", "Entrance", "127.0.0.1", 8081, 0) });

                // Cameras reads empty once IsLoggedIn is false, even though a camera was added in
                // this same container.
                service.IsLoggedIn = false;

                Assert.Empty(service.Cameras);
            }
        }

        [Fact]
        public void VideoSourceAlreadyInTheListIsNotAddedAgain()
        {
            using (var container = LogIn())
            {
                var service = container.Resolve<ICameraService>();
                service.AddRange(new[] { NewCamera("ACCC8E000001", "Entrance", "127.0.0.1", 8081, 0) });

                // A camera counts as already listed by serial number and video source index
                // together: the first entry repeats serial and index 0 and is skipped, so the name
                // stays Entrance, while the second has index 1 and is added.
                service.AddRange(new[]
                {
                    NewCamera("ACCC8E000001", "Entrance again", "127.0.0.1", 8081, 0),
                    NewCamera("ACCC8E000001", "Entrance, view 2", "127.0.0.1", 8081, 1)
                });

                Assert.Equal(new[] { "Entrance", "Entrance, view 2" }, service.Cameras.Select(camera => camera.Name));
            }
        }

        [Fact]
        public void RenamedCameraKeepsItsNewName()
        {
            var camera = NewCamera("ACCC8E000001", "Entrance", "127.0.0.1", 8081, 0);
            using (var container = LogIn())
            {
                var service = container.Resolve<ICameraService>();
                service.AddRange(new[] { camera });

                // ChangeName finds the camera by Id; the new name must reach the saved site, since
                // it is read back in a new container.
                service.ChangeName(camera.Id, "Front door");
            }

            using (var container = LogIn())
            {
                Assert.Equal("Front door", container.Resolve<ICameraService>().TryGetCamera(camera.Id).Name);
            }
        }

        [Fact]
        public void RemovedCameraIsGoneFromTheSite()
        {
            var kept = NewCamera("ACCC8E000001", "Entrance", "127.0.0.1", 8081, 0);
            var removed = NewCamera("ACCC8E000002", "Yard", "127.0.0.1", 8082, 0);
            using (var container = LogIn())
            {
                var service = container.Resolve<ICameraService>();
                service.AddRange(new[] { kept, removed });

                // Removing by Id from a list of two leaves only the kept camera once the site is
                // reloaded.
                service.Remove(removed.Id);
            }

            using (var container = LogIn())
            {
                Assert.Equal(new[] { kept }, container.Resolve<ICameraService>().Cameras);
            }
        }

        [Fact]
        public void ReorderedListKeepsTheOrderAndTheSiteAddressOfACameraReachedRemotely()
        {
            var entrance = NewCamera("ACCC8E000001", "Entrance", "192.168.0.20", 80, 0);
            var yard = NewCamera("ACCC8E000002", "Yard", "192.168.0.21", 80, 0);
            using (var container = LogIn())
            {
                // The internet site lists the entrance camera by serial number, with a manual
                // address equal to its local one and port 80.
                container.Resolve<IInternetSiteSetting>().Value = InternetSiteWith("ACCC8E000001", "192.168.0.20");
                var service = container.Resolve<ICameraService>();
                service.AddRange(new[] { entrance, yard });
                // The entrance camera's connection is switched to its remote form, so the
                // reordering below runs while that camera is reached remotely.
                container.Resolve<IConnectionInfoService>().UpdateConnectionInfo(new[]
                {
                    container.Resolve<IConnectionInfoConverter>().ConvertToRemote(new DeviceConnectionInfo("ACCC8E000001", "192.168.0.20", 80))
                });

                // What the camera settings page does when a card is dropped in its new place.
                service.ReorderCameras(service.Cameras.Reverse().ToList());
            }

            using (var container = LogIn())
            {
                var cameras = container.Resolve<ICameraService>().Cameras;
                Assert.Equal(new[] { yard, entrance }, cameras);
                Assert.Equal("192.168.0.20", cameras.Last().Address);
            }
        }

        [Fact]
        public async Task CameraFromAnotherSiteIsReachedAtItsCurrentAddressAndKeptAtItsAddressInThatSite()
        {
            var wizardCamera = new WizardCamera("Gate", "accc8e000003.3f2a.remote.test", 80, "ACCC8E000003",
                new NetworkCredential("root", "camera-pass"), 0, "M3106", false, false, false, "9.80.1", "10.0.0.5", true);
            // Site credentials, matching what LogIn sets, go into the conversion of the wizard
            // camera to an addable one.
            var siteCredentials = new NetworkCredential("ACCAdmin", SitePassword);
            using (var container = LogIn())
            {
                var addable = wizardCamera.ConvertToAddableCamera(siteCredentials);

                // The internet site cannot be reached here: the cameras are added all the same.
                await container.Resolve<IAddCameraService>().AddCamerasAndUpdateInternetSiteAsync(new[] { addable });

                var camera = container.Resolve<ICameraService>().Cameras.Single();
                // Within the adding container the camera is reached at the host name the wizard
                // found it at.
                Assert.Equal("accc8e000003.3f2a.remote.test", camera.Address);
                Assert.Equal("Gate", camera.Name);
            }

            using (var container = LogIn())
            {
                var camera = container.Resolve<ICameraService>().Cameras.Single();
                Assert.Equal("10.0.0.5", camera.Address);
                Assert.Equal("ACCC8E000003", camera.SerialNumber);
            }
        }

        [Fact]
        public void CamerasAreTheSameCameraWhenTheirIdsAreEqual()
        {
            var id = Guid.NewGuid();
            var camera = new Camera(new CameraId(id), "Entrance", "127.0.0.1", 8081, "ACCC8E000001", new NetworkCredential(), 0);
            var renamed = new Camera(new CameraId(id), "Front door", "127.0.0.2", 80, "ACCC8E000001", new NetworkCredential(), 0);
            var other = new Camera(new CameraId(Guid.NewGuid()), "Entrance", "127.0.0.1", 8081, "ACCC8E000001", new NetworkCredential(), 0);

            // The same Id with a different name, address and port is equal under ==, and a new Id
            // is unequal even with every other field the same.
            Assert.True(camera == renamed);
            Assert.True(camera != other);
            // Comparing with null gives false rather than throwing.
            Assert.False(camera == null);
            Assert.Contains(renamed, new List<Camera> { camera });
            // Dictionary lookup needs GetHashCode to agree with equality, so the hash also follows
            // the Id; CameraId keys are likewise equal by value.
            Assert.Equal("front", new Dictionary<Camera, string> { { camera, "front" } }[renamed]);
            Assert.Equal("front", new Dictionary<CameraId, string> { { new CameraId(id), "front" } }[renamed.Id]);
        }

        private static Camera NewCamera(string serialNumber, string name, string address, int port, int videoSourceIndex)
        {
            // Every camera gets a fresh Guid Id and empty credentials, so cameras made here differ
            // by Id even when their serial numbers are equal.
            return new Camera(new CameraId(Guid.NewGuid()), name, address, port, serialNumber, new NetworkCredential(), videoSourceIndex);
        }

        private static void AssertSame(Camera expected, Camera actual)
        {
            // Comparing field arrays is needed because Assert.Equal on the cameras themselves
            // would pass on a matching Id alone; a failure shows both arrays.
            Assert.Equal(
                new object[] { expected.Id, expected.Name, expected.Address, expected.Port, expected.SerialNumber, expected.VideoSourceIndex },
                new object[] { actual.Id, actual.Name, actual.Address, actual.Port, actual.SerialNumber, actual.VideoSourceIndex });
        }

        private static InternetSiteSerializable InternetSiteWith(string serialNumber, string manualAddress)
        {
            var camera = new InternetCameraSerializable { SerialNumber = serialNumber, ManualAddress = manualAddress, ManualPort = 80 };
            return new InternetSiteSerializable { Cameras = new SerializableList<InternetCameraSerializable>(new[] { camera }) };
        }

        /// <summary>
        /// A new container with the test's site as the current site and the administrator logged in to it.
        /// </summary>
        private IContainer LogIn()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // Registered after the module, so Autofac resolves this instance for both data-path
            // services instead of the module's own, and application and user settings both land in
            // the test folder.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            var container = builder.Build();

            var sites = container.Resolve<ISiteService>();
            // From the second LogIn on, the site saved by an earlier container is already current,
            // so a site is added only when none exists.
            if (sites.CurrentSite == null)
            {
                sites.AddNewCurrentSite("site");
            }

            container.Resolve<IPasswordService>().SetPassword(SitePassword, false);
            container.Resolve<ICurrentUserService>().SetCurrentUser(UserAccessLevel.Administrator);
            // Without this the camera list reads empty, as the second test shows.
            container.Resolve<ICameraService>().IsLoggedIn = true;
            return container;
        }

        /// <summary>
        /// Holds the test folder as a product setting value and serves as both data-path settings.
        /// </summary>
        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }
    }
}
