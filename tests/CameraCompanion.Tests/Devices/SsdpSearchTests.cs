/*
 * Runs an SSDP search against a UDP socket on the loopback interface that plays the device. The
 * discovery settings point the search at that socket's address. The test receives the M-SEARCH
 * request, answers it, and expects the answer, with its bytes and sender, at the search's callback
 * before canceling the search.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.Discovery.SimpleServiceDiscovery;
using CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private;
using CameraCompanion.Settings;
using Common.Net;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class SsdpSearchTests
    {
        [Fact]
        public async Task SearchIsSentToTheAddressOfTheSettingAndItsAnswerIsReportedUntilCanceled()
        {
            // Port 0 lets the system pick a free port, which then goes into the settings as the
            // search address.
            using (var device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var settings = new ApplicationSettingsFolder())
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                var options = settings.Write(new DiscoveryOptions(), new DiscoveryOptionsSettings { SsdpAddress = device.Client.LocalEndPoint.ToString() });
                var answers = new BlockingCollection<UdpResponse>();
                var sender = new Sender(options);
                // The agent gets its receivers from this factory, each built over the shared
                // Sender and a UdpClientWrapper for the endpoint it is given.
                var agent = new SearchAgent(
                    (networkInterface, multicastAddress) => new Receiver(sender, endPoint => new UdpClientWrapper(endPoint), networkInterface, multicastAddress),
                    options);

                var search = agent.SearchAsync(IPAddress.Loopback, answers.Add, SearchOption.TelvonexDevices, cts.Token);

                var request = await device.ReceiveAsync(cts.Token);
                var text = Encoding.UTF8.GetString(request.Buffer);
                Assert.StartsWith("M-SEARCH * HTTP/1.1\r\n", text);
                // The HOST header carries the address from the setting, here the device socket's
                // endpoint.
                Assert.Contains("\r\nHOST: " + device.Client.LocalEndPoint + "\r\n", text);
                Assert.Contains("\r\nST: urn:telvonex-com:service:BasicService:1\r\n", text);

                var answer = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nLOCATION: http://127.0.0.1:8081/description.xml\r\n\r\n");
                // Sent back to the request's source endpoint, where the search's receiver listens.
                await device.SendAsync(answer, answer.Length, request.RemoteEndPoint);
                UdpResponse response;
                Assert.True(answers.TryTake(out response, TimeSpan.FromSeconds(10)));
                Assert.Equal(answer, response.GetData());
                // The response keeps the exact bytes and reports the device socket as its sender.
                Assert.Equal(device.Client.LocalEndPoint, response.RemoteEndPoint);

                cts.Cancel();
                try
                {
                    // Cancellation is the normal end of the search, while WaitAsync turns a search
                    // that does not end within 10 seconds into a failure.
                    await search.WaitAsync(TimeSpan.FromSeconds(10));
                }
                catch (OperationCanceledException)
                {
                    // The search client takes a canceled search as its end, as the search ends.
                }
            }
        }
    }
}
