// Stand-in for the network devices' SSDP (UPnP discovery) answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    /// <summary>
    /// Answers SSDP searches (M-SEARCH * HTTP/1.1 with MAN: "ssdp:discover") sent to its UDP port: one unicast answer
    /// per matching device, sent from the device's own address, with the LOCATION of its description document.
    /// ST ssdp:all and upnp:rootdevice match every device; the camera service type, a device type or a UDN match theirs.
    /// </summary>
    internal sealed class SsdpResponder : IDisposable
    {
        private readonly UdpClient socket;
        private readonly IList<KeyValuePair<StandInDevice, UdpClient>> devices;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        public SsdpResponder(IPAddress address, int port, IEnumerable<StandInDevice> devices)
        {
            socket = new UdpClient(new IPEndPoint(address, port));
            this.devices = devices
                .Select(device => new KeyValuePair<StandInDevice, UdpClient>(device, new UdpClient(new IPEndPoint(device.IPAddress, 0))))
                .ToList();
            EndPoint = (IPEndPoint)socket.Client.LocalEndPoint;
            Task.Run(ReceiveAsync);
        }

        public IPEndPoint EndPoint { get; }

        public void Dispose()
        {
            stop.Cancel();
            socket.Dispose();
            foreach (var device in devices)
            {
                device.Value.Dispose();
            }
        }

        private async Task ReceiveAsync()
        {
            while (!stop.IsCancellationRequested)
            {
                UdpReceiveResult received;
                try
                {
                    received = await socket.ReceiveAsync(stop.Token);
                }
                catch (Exception e) when (e is OperationCanceledException || e is ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    // An ICMP "port unreachable" for an earlier answer; go on listening.
                    continue;
                }

                // The MX header is never read and the answers go out at once, whereas a UPnP
                // device waits a random delay of up to MX seconds before it answers a search.
                var searchTarget = ParseSearch(Encoding.UTF8.GetString(received.Buffer));
                if (searchTarget == null)
                {
                    continue;
                }

                StandInNetwork.Trace("M-SEARCH ST " + searchTarget + " from " + received.RemoteEndPoint);
                foreach (var device in devices.Where(device => Matches(device.Key, searchTarget)))
                {
                    var answer = Encoding.UTF8.GetBytes(Answer(device.Key, searchTarget));
                    try
                    {
                        await device.Value.SendAsync(answer, answer.Length, received.RemoteEndPoint);
                    }
                    catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                    {
                        StandInNetwork.Trace("SSDP answer not sent: " + e.Message);
                    }
                }
            }
        }

        /// <summary>The search target of an M-SEARCH request, or null for any other packet.</summary>
        private static string ParseSearch(string packet)
        {
            var lines = packet.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length == 0 || !string.Equals(lines[0].Trim(), "M-SEARCH * HTTP/1.1", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var headers = lines.Skip(1).Where(line => line.Contains(':'))
                .GroupBy(line => line.Substring(0, line.IndexOf(':')).Trim(), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.First().Substring(group.First().IndexOf(':') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
            return headers.TryGetValue("MAN", out var man) && man == "\"ssdp:discover\"" && headers.TryGetValue("ST", out var st) ? st : null;
        }

        private static bool Matches(StandInDevice device, string searchTarget)
        {
            return searchTarget == "ssdp:all" || searchTarget == "upnp:rootdevice" || searchTarget == DeviceDescription.DeviceType
                || searchTarget == device.UniqueDeviceName || (device.IsCamera && searchTarget == DeviceDescription.CameraServiceType);
        }

        private static string Answer(StandInDevice device, string searchTarget)
        {
            // For ssdp:all a UPnP device sends one answer for each of its root device, UDN, device
            // type and service types, but this stub sends each matching device a single answer
            // with ST upnp:rootdevice.
            var st = searchTarget == "ssdp:all" ? "upnp:rootdevice" : searchTarget;
            var usn = st == device.UniqueDeviceName ? st : device.UniqueDeviceName + "::" + st;
            return "HTTP/1.1 200 OK\r\n"
                + "CACHE-CONTROL: max-age=1800\r\n"
                + "DATE: " + DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture) + "\r\n"
                + "EXT:\r\n"
                + "LOCATION: " + device.DescriptionUri + "\r\n"
                + "SERVER: Linux, UPnP/1.0, " + device.Manufacturer + " " + device.Model + "/" + device.Firmware + "\r\n"
                + "ST: " + st + "\r\n"
                + "USN: " + usn + "\r\n"
                + "\r\n";
        }
    }
}
