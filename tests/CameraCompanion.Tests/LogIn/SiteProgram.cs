using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.LogIn.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using Common.Settings;
using DeviceStandIn;

namespace CameraCompanion.Tests.LogIn
{
    /// <summary>
    /// The program's container on the stand-in network, started again on the same application data (a folder of the
    /// test) each time <see cref="Start"/> is called, as the program is started again on a machine. Its SSDP address
    /// points at the stand-in, the cameras' administrator user is the stand-in's, and discovery waits the seconds
    /// given (ten unless a test waits for a camera that is not there) for a camera that gives no answer.
    /// </summary>
    internal sealed class SiteProgram : IDisposable
    {
        /// <summary>
        /// A folder of its own per instance, under the temp path, so tests never share application
        /// data. Dispose deletes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-sites-" + Guid.NewGuid().ToString("N"));
        private readonly StandInNetwork network;
        private readonly int discoveryTimeout;
        private IContainer container;

        /// <summary>
        /// The constructor starts the program once, so CreateSite has a container. Tests call Start
        /// again to read the created site back.
        /// </summary>
        public SiteProgram(StandInNetwork network, int discoveryTimeout = 10)
        {
            this.network = network;
            this.discoveryTimeout = discoveryTimeout;
            Start();
        }

        public string Folder => folder;

        /// <summary>The container of the program as started last.</summary>
        public IComponentContext Container => container;

        public SiteProgram Start()
        {
            // Only one container lives at a time. The earlier one is disposed before a new one is
            // built on the same folder.
            container?.Dispose();
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // Application data and current-user data both go to the one test folder. This makes
            // everything the program writes go to that folder and be read back by the next Start.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            container = builder.Build();

            var settings = container.Resolve<ISettingsService>();
            settings.WriteSetting(container.Resolve<IDiscoveryOptionsSettings>(),
                new DiscoveryOptionsSettings { Filter = string.Empty, SsdpAddress = network.SsdpEndPoint.ToString() });
            settings.WriteSetting(container.Resolve<IAdminUserNameSetting>(), network.Cameras[0].AdminCredentials.UserName);
            settings.WriteSetting(container.Resolve<IDiscoveryTimeoutSetting>(), discoveryTimeout);
            return this;
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        /// <summary>
        /// A video source of a stand-in camera (the first unless another is given) as the setup wizard adds it, at its address or at another port
        /// (and with another serial number) given.
        /// </summary>
        public static AddableCamera Camera(StandInDevice device, int? port = null, string serialNumber = null, int videoSourceIndex = 0)
        {
            // For example, source index 0 gives "Model", and index 1 gives "Model 2".
            var name = device.Model + (videoSourceIndex == 0 ? string.Empty : " " + (videoSourceIndex + 1));
            // The credentials are left empty, as the wizard adds them; log-in fills them in.
            return new AddableCamera(name, device.Address, port ?? device.Port, serialNumber ?? device.SerialNumber, new NetworkCredential(), videoSourceIndex, device.Address);
        }

        /// <summary>
        /// Creates a site with the cameras given, as the setup wizard does.
        /// </summary>
        public Site CreateSite(string name, string password, params AddableCamera[] cameras)
        {
            Resolve<ICreateSiteService>().CreateSite(name, password, cameras.ToList());
            // This returns the site as the current container holds it. After a later Start it is
            // read again from the folder.
            return Resolve<ISiteService>().CurrentSite;
        }

        public void Dispose()
        {
            // The container is disposed first, then the folder and everything the program wrote to
            // it is removed.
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
    }
}
