using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using Common.Settings;
using DeviceStandIn;

namespace CameraCompanion.Tests.Devices
{
    /// <summary>
    /// The program's container on the stand-in network: its application data in a folder of the test, its SSDP address
    /// set to the stand-in's, and a current site whose cameras it reaches, as the site's administrator, with the
    /// stand-in cameras' administrator user. The site password, the camera limit and the listeners of camera changes
    /// have no class in the tree yet: this supplies them.
    /// </summary>
    internal sealed class StandInProgram : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-devices-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer container;

        public StandInProgram(StandInNetwork network, string discoveryFilter = "")
        {
            var administrator = network.Cameras[0].AdminCredentials;
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            builder.RegisterInstance(new SitePassword(administrator.Password)).As<IPasswordService>();
            builder.RegisterInstance(new NoCameraLimit()).As<ICamerasPerSiteLimitService>();
            builder.RegisterInstance(new NoListeners()).As<ICameraChanged>();
            container = builder.Build();

            var settings = container.Resolve<ISettingsService>();
            settings.WriteSetting(container.Resolve<IDiscoveryOptionsSettings>(),
                new DiscoveryOptionsSettings { Filter = discoveryFilter, SsdpAddress = network.SsdpEndPoint.ToString() });
            settings.WriteSetting(container.Resolve<IAdminUserNameSetting>(), administrator.UserName);
            container.Resolve<CurrentSite>().Value = new SettingsGroupSerializable { Id = Guid.NewGuid(), Name = "site" };
            container.Resolve<ICurrentUserService>().SetCurrentUser(UserAccessLevel.Administrator);
            container.Resolve<ICameraService>().IsLoggedIn = true;
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        /// <summary>
        /// Adds a video source of a stand-in camera to the current site and returns the site's camera.
        /// </summary>
        public Camera AddToSite(StandInDevice device, int videoSourceIndex = 0)
        {
            var id = new CameraId(Guid.NewGuid());
            var cameraService = container.Resolve<ICameraService>();
            cameraService.AddRange(new[]
            {
                new Camera(id, device.Model, device.Address, device.Port, device.SerialNumber, new NetworkCredential(), videoSourceIndex)
            });
            return cameraService.TryGetCamera(id);
        }

        public void Dispose()
        {
            container.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }

        internal class SitePassword : IPasswordService
        {
            public SitePassword(string password)
            {
                Password = password;
            }

            public string Password { get; }

            public bool SavePassword => false;

            public void SetPassword(string password, bool savePassword) => throw new NotSupportedException();

            public void ResetSavedPassword() => throw new NotSupportedException();

            public void ResetInMemoryPassword() => throw new NotSupportedException();
        }

        internal class NoCameraLimit : ICamerasPerSiteLimitService
        {
            public int DefaultCameraLimit => int.MaxValue;

            public bool CameraLimitReached(int cameraNumber) => false;

            public bool CameraLimitExceeded(int cameraNumber) => false;
        }

        private class NoListeners : ICameraChanged
        {
            public void Added(IEnumerable<Camera> cameras)
            {
            }

            public void Removed(IEnumerable<Camera> cameras)
            {
            }

            public void Changed(IEnumerable<Camera> cameras)
            {
            }

            public void Reordered(IEnumerable<Camera> cameras)
            {
            }
        }
    }
}
