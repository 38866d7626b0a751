// Stand-in for the local network of IP cameras and NASes: every device of devices.json on 127.0.0.1, started in-process by tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace DeviceStandIn
{
    /// <summary>
    /// The played network: every device of devices.json answering HTTP on its own free port, and an SSDP responder on
    /// a UDP port of 127.0.0.1. Tests start it in-process and dispose of it at the end:
    /// <code>using (var network = StandInNetwork.Start()) { ... network.Cameras[0].Port ... network.SsdpEndPoint ... }</code>
    /// </summary>
    public sealed class StandInNetwork : IDisposable
    {
        private readonly List<HttpServer> servers = new List<HttpServer>();
        private readonly SsdpResponder ssdp;

        private StandInNetwork(IList<StandInDevice> devices, int ssdpPort)
        {
            try
            {
                foreach (var device in devices)
                {
                    var server = new HttpServer(device.IPAddress, request => DeviceRoutes.Handle(device, request));
                    servers.Add(server);
                    device.Port = server.Port;
                    device.Neighbours = devices.ToList();
                    if (device.Kind == StandInDevice.NasKind && device.TryStartNasWebApi() is HttpServer nasWebApi)
                    {
                        servers.Add(nasWebApi);
                    }
                }

                ssdp = new SsdpResponder(IPAddress.Loopback, ssdpPort, devices);
            }
            catch
            {
                Dispose();
                throw;
            }

            Devices = devices.ToList();
        }

        /// <summary>devices.json beside the stand-in's assembly.</summary>
        public static string DefaultDevicesFile =>
            Path.Combine(Path.GetDirectoryName(typeof(StandInNetwork).Assembly.Location) ?? AppContext.BaseDirectory, "devices.json");

        /// <summary>Where the stand-in writes what it is asked (requests, searches); null writes nothing.</summary>
        public static Action<string> Log { get; set; }

        /// <summary>The UDP end point (127.0.0.1) that answers SSDP searches: the program's SSDP address points here.</summary>
        public IPEndPoint SsdpEndPoint => ssdp.EndPoint;

        public IReadOnlyList<StandInDevice> Devices { get; }

        public IReadOnlyList<StandInDevice> Cameras => Devices.Where(device => device.IsCamera).ToList();

        /// <summary>The first NAS of devices.json (in the default file, the QNAP).</summary>
        public StandInDevice Nas => Devices.FirstOrDefault(device => device.Kind == StandInDevice.NasKind);

        /// <summary>Starts the devices of a devices.json (by default <see cref="DefaultDevicesFile"/>) on free ports.</summary>
        /// <param name="devicesFile">The devices to play.</param>
        /// <param name="ssdpPort">The SSDP UDP port; 0 takes a free one.</param>
        public static StandInNetwork Start(string devicesFile = null, int ssdpPort = 0)
        {
            return new StandInNetwork(DevicesFile.Read(devicesFile ?? DefaultDevicesFile), ssdpPort);
        }

        /// <summary>
        /// The folder that plays the maker's web services (the program's web-service host setting names it): the cameras'
        /// running Remote Access ACAPs report their version there, now and whenever one starts. Null (at start): nowhere.
        /// </summary>
        public string RemoteAccessFolder
        {
            set
            {
                foreach (var camera in Cameras)
                {
                    camera.RemoteAccessFolder = value;
                }
            }
        }

        /// <summary>The device with this serial number, or null.</summary>
        public StandInDevice Device(string serialNumber)
        {
            return Devices.FirstOrDefault(device => string.Equals(device.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase));
        }

        public void Dispose()
        {
            ssdp?.Dispose();
            foreach (var server in servers)
            {
                server.Dispose();
            }

            foreach (var device in Devices ?? new StandInDevice[0])
            {
                device.StopRemoteAccess();
            }
        }

        internal static void Trace(string message)
        {
            Log?.Invoke(message);
        }
    }
}
