/*
 * Searches through the discovery service resolved from StandInProgram over a StandInNetwork and
 * checks what each search reports. SearchAsync starts a search with a callback that collects
 * devices by serial number, waits until the expected count arrives or a deadline passes, then
 * cancels the search; EndAsync waits for the canceled search and takes cancellation as its normal
 * end. The second test runs a filtered and an unfiltered search at the same time, so both hear the
 * same cameras.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras.AddCameras.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class CameraDiscoveryTests
    {
        /// <summary>
        /// Upper bound on the wait for the expected devices; a search that is slower returns with
        /// fewer, and the assertions then fail.
        /// </summary>
        private static readonly TimeSpan SearchTime = TimeSpan.FromSeconds(20);

        [Fact]
        public async Task CamerasOnTheNetworkAreFoundWithTheirSerialNumberAddressAndModel()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var found = await SearchAsync(program.Resolve<IDeviceDiscoveryService>().GetDeviceAddressesAsync, network.Cameras.Count);

                // Serial numbers are compared sorted, since answers arrive in any order.
                Assert.Equal(network.Cameras.Select(camera => camera.SerialNumber).OrderBy(serial => serial), found.Keys.OrderBy(serial => serial));
                foreach (var camera in network.Cameras)
                {
                    var device = found[camera.SerialNumber];
                    Assert.Equal(camera.Address, device.Address);
                    Assert.Equal(camera.Port, device.Port);
                    // The model name is then read from each camera at the address discovery
                    // reported, with its admin credentials.
                    var info = await program.Resolve<IParameterService>().GetCameraInfoAsync(device.Address, device.Port, camera.AdminCredentials, CancellationToken.None);
                    Assert.Equal(camera.GetParameter("Brand.ProdShortName"), info.ModelName);
                }
            }
        }

        [Fact]
        public async Task CamerasOutsideTheDiscoveryFilterAreFoundOnlyByTheUnfilteredSearch()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network, @"^10\."))
            {
                var discovery = program.Resolve<IDeviceDiscoveryService>();
                var filtered = new ConcurrentBag<DeviceConnectionInfo>();
                using (var cts = new CancellationTokenSource())
                {
                    // Started without awaiting, so it listens while the unfiltered search below
                    // runs.
                    var filteredSearch = discovery.GetDeviceAddressesAsync(filtered.Add, cts.Token);

                    var unfiltered = await SearchAsync(discovery.GetDevicesUnfilteredAsync, network.Cameras.Count);

                    // The filtered search is canceled only after the unfiltered one has had its
                    // full time, so an empty bag means the filter refused every camera, not that
                    // the search had no time.
                    cts.Cancel();
                    await EndAsync(filteredSearch);
                    Assert.Equal(network.Cameras.Count, unfiltered.Count);
                    Assert.Empty(filtered);
                }
            }
        }

        /// <summary>
        /// Searches until the expected number of devices is found (and a moment longer, for any other answer), by serial number.
        /// </summary>
        private static async Task<ConcurrentDictionary<string, DeviceConnectionInfo>> SearchAsync(
            Func<Action<DeviceConnectionInfo>, CancellationToken, Task> search, int expected)
        {
            var found = new ConcurrentDictionary<string, DeviceConnectionInfo>();
            using (var cts = new CancellationTokenSource())
            {
                // Keyed by serial number, so a device that answers more than once is counted once;
                // the dictionary is concurrent because the callback may run on other threads.
                var searching = search(device => found[device.SerialNumber] = device, cts.Token);
                var deadline = DateTime.UtcNow + SearchTime;
                // Polls every 100 ms and stops at the expected count or at the deadline, whichever
                // comes first.
                while (found.Count < expected && DateTime.UtcNow < deadline)
                {
                    await Task.Delay(100);
                }

                // A further half second lets extra answers arrive, so a device beyond the expected
                // ones would show up in the result.
                await Task.Delay(500);
                cts.Cancel();
                await EndAsync(searching);
            }

            return found;
        }

        private static async Task EndAsync(Task search)
        {
            try
            {
                // WaitAsync throws TimeoutException if the search has not ended within 10 seconds
                // of being canceled, which fails the test; any error other than cancellation also
                // passes through.
                await search.WaitAsync(TimeSpan.FromSeconds(10));
            }
            catch (OperationCanceledException)
            {
                // The search ends as it is canceled.
            }
        }
    }
}
