// Stand-in for the network of IP cameras and NASes: plays them on this machine until Ctrl+C.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace DeviceStandIn
{
    /// <summary>
    /// dotnet run --project stubs/DeviceStandIn [-- [devices.json] [--ssdp-port N] [--web-services FOLDER]]: plays the devices
    /// until Ctrl+C; the cameras' Remote Access ACAPs report their version to the web services' folder given.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string devicesFile = null;
            var ssdpPort = 0;
            string webServicesFolder = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--ssdp-port" && i + 1 < args.Length)
                {
                    ssdpPort = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--web-services" && i + 1 < args.Length)
                {
                    webServicesFolder = args[++i];
                }
                else
                {
                    devicesFile = args[i];
                }
            }

            StandInNetwork.Log = message => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message);
            var stopped = new ManualResetEventSlim();
            using (var network = StandInNetwork.Start(devicesFile, ssdpPort))
            {
                network.RemoteAccessFolder = webServicesFolder;
                Console.WriteLine("SSDP searches: udp://{0}", network.SsdpEndPoint);
                foreach (var device in network.Devices)
                {
                    Console.WriteLine("{0,-6} {1,-10} {2,-12} {3}  users: {4}", device.Kind, device.Model, device.SerialNumber, device.BaseUri,
                        string.Join(", ", device.Users.Select(user => user.Name + "/" + user.Password + " (" + user.Group + ")")));
                }

                Console.WriteLine("Ctrl+C stops.");
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
                stopped.Wait();
            }

            return 0;
        }
    }
}
