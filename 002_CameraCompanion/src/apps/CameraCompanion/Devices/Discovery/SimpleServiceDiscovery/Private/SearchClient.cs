/*
 * Runs an SSDP discovery over every local IPv4 address and reports each distinct device once
 * through the progress callback. Search agents push raw UDP responses into a shared
 * BlockingCollection while one background processor drains it. For each response, the processor
 * parses the packet, downloads and parses the device description, then either reports the device
 * or holds it back. Devices seen by address authority or unique name are skipped. Held devices are
 * reported only if no better answer replaces them before processing ends, which happens when
 * cancellation completes the collection.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using global::Common.Net;

    internal class SearchClient : ISearchClient
    {
        /// <summary>
        /// Model names matched case-insensitively as substrings; a device whose model contains one
        /// is held back instead of being reported at once.
        /// </summary>
        private static readonly IEnumerable<string> SuspiciousModelNames = new[] { "twonky"};

        /// <summary>
        /// USN separator; GetDeviceId cuts the USN at its last occurrence, so
        /// "uuid:abc::upnp:rootdevice" becomes "uuid:abc".
        /// </summary>
        private const string UsnNameSplit = "::";
        private const string LinkLocalPrefix = "169.254.";

        private readonly IIPAddressHelper ipAddressHelper;
        private readonly ISearchAgent searchAgent;
        /// <summary>
        /// Downloads the description document behind a LOCATION header and builds the SsdpDevice
        /// from it.
        /// </summary>
        private readonly ISsdpDeviceFactory packetProcessor;
        private readonly ISsdpPacketParser packetParser;

        public SearchClient(IIPAddressHelper ipAddressHelper, ISearchAgent searchAgent, ISsdpDeviceFactory packetProcessor, ISsdpPacketParser packetParser)
        {
            this.ipAddressHelper = ipAddressHelper;
            this.searchAgent = searchAgent;
            this.packetProcessor = packetProcessor;
            this.packetParser = packetParser;
        }

        /// <summary>
        /// Scans the local network using SSDP and notifies when a new device has been found.
        /// </summary>
        /// <param name="progress">A method to call when a new device has been found.</param>
        /// <param name="searchOptions">Controls how the SSDP search is performed.</param>
        /// <param name="ct">Cancellation token to stop the asynchronous process.</param>
        public async Task SearchAsync(Action<SsdpDevice> progress, SearchOption searchOptions, CancellationToken ct)
        {
            // Only progress is checked; the other arguments are passed straight through.
            Parameter.RequiresNotNull(progress, nameof(progress));

            Log.Info("SSDP discovery search starting.");
            try
            {
                // Shared hand-off between the agents' callbacks, which produce, and the single
                // processor task, which consumes; the processor disposes it when it finishes.
                var packetsToProcess = new BlockingCollection<UdpResponse>();
                // The registration turns cancellation into CompleteAdding, which is what ends the
                // processor loop; disposing it here stops the callback from firing once the
                // processor has finished.
                using (RegisterCancellationToken(ct, packetsToProcess))
                {
                    // Started before any agent so that packets are consumed as soon as they
                    // arrive.
                    var processTask = Task.Run(() => ProcessSsdpPacketsToDevicesAsync(packetsToProcess, progress, ct));

                    // Create a task for each agent, then wait for them all to finish
                    IList<Task> allTasks = new List<Task>();
                    foreach (IPAddress address in GetAddressesToSearch())
                    {
                        // Each packet received for this address goes into the shared queue through
                        // SafeAddPacket, so late packets cannot throw into the agent.
                        allTasks.Add(searchAgent.SearchAsync(address, (packet) => SafeAddPacket(packetsToProcess, packet), searchOptions, ct));
                    }

                    await Task.WhenAll(allTasks);
                    Log.Info("All search agents have finished");

                    // The processor is awaited only after all agents have finished, and it returns
                    // only once the collection is completed.
                    await processTask;
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Search canceled");
            }
            catch (SsdpException)
            {
                Log.Info("Search error");
            }

            Log.Info("Search complete");
        }

        private static CancellationTokenRegistration RegisterCancellationToken(CancellationToken ct, BlockingCollection<UdpResponse> packetsToProcess)
        {
            return ct.Register(() =>
            {
                try
                {
                    // Marks the queue finished so that Take stops blocking; if the processor has
                    // already disposed the queue, the resulting ObjectDisposedException is
                    // swallowed.
                    packetsToProcess.CompleteAdding();
                }
                catch (ObjectDisposedException)
                {
                    Log.Info("Collection already closed");
                }
            });
        }

        /// <summary>
        /// Adding after CompleteAdding raises InvalidOperationException, and adding after Dispose
        /// raises ObjectDisposedException; both are logged and the packet is dropped.
        /// </summary>
        private static void SafeAddPacket(BlockingCollection<UdpResponse> packetsToProcess, UdpResponse udpResponse)
        {
            try
            {
                packetsToProcess.Add(udpResponse);
            }
            catch (ObjectDisposedException)
            {
                Log.Info("Packet found when collection was closed");
            }
            catch (ArgumentNullException)
            {
                Log.Warn("Packet found when collection was closed");
            }
            catch (InvalidOperationException)
            {
                Log.Info("Error, packet found when collection was closed");
            }
        }

        private IEnumerable<IPAddress> GetAddressesToSearch()
        {
            // ToList takes one snapshot of the addresses, so the logged list and the searched list
            // are the same.
            var results = ipAddressHelper.LocalIpv4Addresses().ToList();
            Log.Info("SSDP searching on interfaces: {0}", string.Join(", ", results));
            return results;
        }

        /// <summary>
        /// Parses packets, and creates and reports devices.
        /// </summary>
        private async Task ProcessSsdpPacketsToDevicesAsync(BlockingCollection<UdpResponse> dataToProcess, Action<SsdpDevice> progress, CancellationToken ct)
        {
            Log.Debug("SSDP packets processor started");
            // Authorities ("host:port") of description addresses already reported.
            var reportedAddresses = new HashSet<string>();
            // Unique device names already reported; GetDeviceId results are checked against these
            // names too.
            var reportedServiceNames = new HashSet<string>();
            // Devices waiting for a better response, keyed by unique device name; the first device
            // held under a name is kept.
            var devicesOnHold = new ConcurrentDictionary<string, SsdpDevice>();
            // Progress callbacks started while reporting, awaited before the leftovers are
            // reported.
            var startedTasks = new List<Task>();
            try
            {
                // Each response is fully handled before the next Take, so the HashSets are never
                // used by two packets at once.
                while (!dataToProcess.IsCompleted)
                {
                    await ProcessUdpResponseAsync(dataToProcess, progress, devicesOnHold, reportedAddresses, reportedServiceNames, startedTasks, ct);
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (OperationCanceledException)
            {
            }

            Log.Info("Waiting for all tasks");
            // Lets every progress call for a normally reported device finish before held devices
            // are reported.
            await Task.WhenAll(startedTasks);

            Log.Info("Report left over devices");
            // Any held device that was not superseded is reported now, unless its address or name
            // was reported in the meantime.
            ReportDevices(devicesOnHold.Values, reportedAddresses, reportedServiceNames, new List<Task>(), progress);
            Log.Info("Left over devices reported");
            // After disposal, SafeAddPacket and the cancellation callback swallow the
            // ObjectDisposedException that a late add or CompleteAdding would raise.
            dataToProcess.Dispose();
        }

        private async Task ProcessUdpResponseAsync(BlockingCollection<UdpResponse> dataToProcess, Action<SsdpDevice> progress,
            ConcurrentDictionary<string, SsdpDevice> devicesOnHold, HashSet<string> reportedDeviceAddresses, HashSet<string> reportedDeviceServiceNames,
            IList<Task> startedTasks, CancellationToken ct)
        {
            // Blocks until a packet arrives; it throws OperationCanceledException on cancellation
            // or InvalidOperationException once the queue is completed and empty, and the caller's
            // catch blocks turn either one into loop exit.
            UdpResponse udpResponse = dataToProcess.Take(ct);
            // A null result means the data was not accepted as a search response, and it is
            // dropped.
            SsdpPacket parserPacket = packetParser.ParseSearchResponsePacket(udpResponse.GetData());
            if (parserPacket != null)
            {
                string deviceId = GetDeviceId(parserPacket);
                string deviceAddress;
                try
                {
                    deviceAddress = new Uri(parserPacket["LOCATION"]).Authority;
                }
                catch (UriFormatException e)
                {
                    Log.Warn("Invalid location header value ({0}) in the ssdp packet, {1}", parserPacket["LOCATION"], e);
                    return;
                }

                // Cheap check before the download; it skips responses from an address or name that
                // has already been reported.
                if (reportedDeviceAddresses.Contains(deviceAddress) || reportedDeviceServiceNames.Contains(deviceId))
                {
                    return;
                }

                await ProcessPacketAsync(progress, devicesOnHold, reportedDeviceAddresses, reportedDeviceServiceNames, udpResponse, parserPacket, startedTasks, ct);
            }
        }

        private async Task ProcessPacketAsync(Action<SsdpDevice> progress,
            ConcurrentDictionary<string, SsdpDevice> devicesOnHold,
            HashSet<string> reportedDeviceAddresses,
            HashSet<string> reportedDeviceServiceNames,
            UdpResponse response,
            SsdpPacket ssdpPacket,
            IList<Task> startedTasks,
            CancellationToken ct)
        {
            try
            {
                // Download failures surface as SsdpException and are only logged, so one
                // unreachable device does not stop processing.
                var device = await packetProcessor.GetSsdpDeviceAsync(ssdpPacket["LOCATION"], ct);
                HandleDevice(device, response.RemoteEndPoint, reportedDeviceAddresses, reportedDeviceServiceNames, devicesOnHold, startedTasks, progress);
            }
            catch (SsdpException e)
            {
                Log.Warn("Downloading from {0}: {1}", ssdpPacket["LOCATION"], e.Message);
            }
        }

        private static void ReportDevices(
            IEnumerable<SsdpDevice> devices,
            HashSet<string> reportedDeviceAddresses,
            HashSet<string> reportedDeviceServiceNames,
            IList<Task> startedTasks,
            Action<SsdpDevice> progress)
        {
            foreach (var ssdpDevice in devices)
            {
                var deviceDescriptionUri = ssdpDevice.DeviceDescriptionAddress.Authority;
                var deviceServiceName = ssdpDevice.UniqueDeviceName;
                // Rechecked per device because held devices may have been reported by address or
                // name while they waited.
                if (!reportedDeviceAddresses.Contains(ssdpDevice.DeviceDescriptionAddress.Authority)
                    && !reportedDeviceServiceNames.Contains(deviceServiceName))
                {
                    Log.Trace("Found device with SSDP: {0} - {1}", ssdpDevice.Address, ssdpDevice.SerialNumber);

                    // Both keys are recorded before the callback starts, so later responses for
                    // the same device are filtered.
                    reportedDeviceAddresses.Add(deviceDescriptionUri);
                    reportedDeviceServiceNames.Add(deviceServiceName);

                    SsdpDevice localDevice = ssdpDevice;
                    // Copying to a local gives each task its own device; running progress on the
                    // thread pool keeps a slow callback from stalling packet processing.
                    startedTasks.Add(Task.Run(() => progress(localDevice)));
                }
            }
        }

        private static void HandleDevice(SsdpDevice device, IPEndPoint senderEndPoint,
                                         HashSet<string> reportedAddresses, HashSet<string> reportedServiceNames,
                                         ConcurrentDictionary<string, SsdpDevice> devicesOnHold,
                                         IList<Task> startedTasks, Action<SsdpDevice> progress)
        {
            var deviceDescriptionUri = device.DeviceDescriptionAddress.Authority;
            var deviceServiceName = device.UniqueDeviceName;
            // Recheck using the data from the description document, whose unique device name may
            // differ from the packet's USN-derived id.
            if (reportedAddresses.Contains(deviceDescriptionUri) || reportedServiceNames.Contains(deviceServiceName))
            {
                return;
            }

            // When getting link local packet, some other devices (busybox or ubuntu) tend to respond with negatives responses to the same packet.
            // waiting for all packets is not optimal since it takes time and here the order of the response packet and the XML package should 
            // remain the same (compared to if the user had set up the NIC manually on the link local number).
            if (IsAddressLinkLocal(deviceDescriptionUri) || HasHostMismatch(device, senderEndPoint) || IsSuspiciousDevice(device))
            {
                // TryAdd keeps the first held device for this name, so later held copies are
                // ignored.
                devicesOnHold.TryAdd(deviceServiceName, device);
            }
            else
            {
                // if we got an identical packet without link local
                SsdpDevice removedDevice;
                devicesOnHold.TryRemove(deviceServiceName, out removedDevice);

                ReportDevices(new[] { device }, reportedAddresses, reportedServiceNames, startedTasks, progress);
            }
        }

        private static bool IsSuspiciousDevice(SsdpDevice device)
        {
            return SuspiciousModelNames.Any(s => device.ModelName.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static bool HasHostMismatch(SsdpDevice device, IPEndPoint senderEndPoint)
        {       
            return !string.Equals(device.DeviceDescriptionAddress.Host, senderEndPoint.Address.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsAddressLinkLocal(string address)
        {
            return address.StartsWith(LinkLocalPrefix, StringComparison.Ordinal);
        }

        private static string GetDeviceId(SsdpPacket packet)
        {
            var usn = packet["USN"];

            // chromecast might not follow the standard in the USN field, checks if the ST match the whole USN.
            string value;
            // When the ST value (or the NT value if ST is absent) equals the whole USN, ignoring
            // case, the USN is used as is and not split.
            if (packet.TryGetValue("ST", out value) || packet.TryGetValue("NT", out value))
            {
                if (string.Compare(value, usn, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return usn;
                }
            }

            // Assuming its ok to simply remove all after the uuid:<string>.
            var indexOfNameSplit = usn.LastIndexOf(UsnNameSplit, StringComparison.OrdinalIgnoreCase);
            // A USN without "::" is already the device id.
            if (indexOfNameSplit < 0)
            {
                return usn;
            }
            // Device id should be the same as the unique device identity?
            return usn.Substring(0, indexOfNameSplit);
        }
    }
}
