/*
 * Gives a camera name servers when it has none. It reads whether the camera takes name servers
 * from DHCP and what its first name server is. If neither is usable, it collects up to two IPv4
 * name servers from this computer's active interfaces and writes them as the camera's first and
 * second servers. Parameter failures become CameraInstallException.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters.Network;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Gives a camera that has no name server the name servers of this computer, so that it can resolve the NTP server and
    /// the maker's services the next steps point it at. A camera that gets its name servers from DHCP, or has one, keeps
    /// them.
    /// </summary>
    internal class DnsInstallation : IDnsInstallation
    {
        private readonly IDeviceParamClient paramClient;

        public DnsInstallation(IDeviceParamClient paramClient)
        {
            this.paramClient = paramClient;
        }

        public async Task InstallDnsAsync(InstallCamera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            var device = camera.ToVapixDevice();
            try
            {
                var current = await paramClient.GetParametersAsync(device, new[] { Resolver.ObtainFromDHCP, Resolver.NameServer1 });
                if (current[Resolver.ObtainFromDHCP] == "yes" || IsAddress(current[Resolver.NameServer1]))
                {
                    Log.Info("Camera {0} has its name servers, no changes", camera);
                    return;
                }

                var nameServers = GetComputerNameServers();
                // With no server to give, the method logs a warning and returns without an error,
                // leaving the camera unchanged.
                if (!nameServers.Any())
                {
                    Log.Warn("This computer has no name server to give camera {0}", camera);
                    return;
                }

                var parameters = new NameValueCollection { { Resolver.NameServer1, nameServers[0] } };
                // The second server is written only when the computer has two distinct servers.
                if (nameServers.Count > 1)
                {
                    parameters.Add(Resolver.NameServer2, nameServers[1]);
                }

                Log.Info("Set name servers {0} on camera {1}", string.Join(",", nameServers), camera);
                await paramClient.SetParametersAsync(device, parameters);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to set the name servers on camera {0}: {1}", camera, e.Message);
                throw new CameraInstallException("Failed to set up DNS.", e);
            }
        }

        private static bool IsAddress(string value)
        {
            IPAddress address;
            return !string.IsNullOrWhiteSpace(value) && IPAddress.TryParse(value, out address) && !address.Equals(IPAddress.Any);
        }

        private static IList<string> GetComputerNameServers()
        {
            // Distinct comes before Take(2), so one server listed on two interfaces counts once;
            // the order follows the interface enumeration.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(i => i.GetIPProperties().DnsAddresses)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))
                .Select(a => a.ToString())
                .Distinct()
                .Take(2)
                .ToList();
        }
    }
}
