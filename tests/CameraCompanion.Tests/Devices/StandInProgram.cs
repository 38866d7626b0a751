using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Discovery.Private;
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
    /// stand-in cameras' administrator user and password.
    /// </summary>
    internal sealed class StandInProgram : IDisposable
    {
        /// <summary>
        /// Each instance gets its own folder under a fresh GUID, so tests running in parallel never
        /// share settings. Dispose deletes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-devices-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer container;

        public StandInProgram(StandInNetwork network, string discoveryFilter = "")
        {
            var administrator = network.Cameras[0].AdminCredentials;
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // Both data path interfaces resolve to the test folder, so settings are read from and
            // written to it alone.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            container = builder.Build();

            var settings = container.Resolve<ISettingsService>();
            settings.WriteSetting(container.Resolve<IDiscoveryOptionsSettings>(),
                new DiscoveryOptionsSettings { Filter = discoveryFilter, SsdpAddress = network.SsdpEndPoint.ToString() });
            settings.WriteSetting(container.Resolve<IAdminUserNameSetting>(), administrator.UserName);
            container.Resolve<ISiteService>().AddNewCurrentSite("site");
            container.Resolve<IPasswordService>().SetPassword(administrator.Password, false);
            container.Resolve<ICurrentUserService>().SetCurrentUser(UserAccessLevel.Administrator);
            container.Resolve<ICameraService>().IsLoggedIn = true;
        }

        /// <summary>A TCP port of this machine that nothing listens on now.</summary>
        public static int FreePort()
        {
            // Port 0 makes the system choose. Once the listener stops, nothing holds the port, so
            // it is free only when returned.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A copy of devices.json whose devices stand at loopback addresses of their own (127.x.y.z, at random), for the
        /// servers a device answers on a fixed port of its own address (the NASes' web interfaces, the Remote Access setup).
        /// </summary>
        public static string DevicesOfTheirOwn()
        {
            // The devices file may hold comments, which the parser would reject without Skip.
            var devices = JsonNode.Parse(File.ReadAllText(StandInNetwork.DefaultDevicesFile), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            // The two random bytes choose one block per call: the second octet is 1 to 250 and the
            // third 0 to 255. The last counts the devices from 1, so the file can hold at most
            // 255. Bytes 7 and 40 give second octet 8, third 40, then last 1, 2, 3.
            var bytes = RandomNumberGenerator.GetBytes(2);
            var i = 1;
            foreach (var device in devices["devices"].AsArray())
            {
                device["address"] = "127." + (1 + bytes[0] % 250) + "." + bytes[1] + "." + i++;
            }

            // The copy gets its own name in the temp folder, and the caller owns it.
            var file = Path.Combine(Path.GetTempPath(), "cc-devices-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, devices.ToJsonString());
            return file;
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
            // The camera carries empty credentials of its own; the site's administrator
            // credentials set in the constructor are what reach it.
            cameraService.AddRange(new[]
            {
                new Camera(id, device.Model, device.Address, device.Port, device.SerialNumber, new NetworkCredential(), videoSourceIndex)
            });
            // The camera is returned as the service holds it, looked up by the new id.
            return cameraService.TryGetCamera(id);
        }

        public void Dispose()
        {
            container.Dispose();
            // The folder may never have been created if nothing was written.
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
