/*
 * Runs a time-limited SSDP search and, for each device not made by the maker, starts a share
 * listing in the background that hands the device and its shares to the caller's callback.
 * SearchAsync returns only after the search has stopped and every listing it started has finished.
 * Listing uses native Windows calls: an optional IPC$ connection with credentials, then
 * NetShareEnum at level 1, then release of the buffer and the connection. Native error codes
 * become credential, contact or general listing exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Discovery.SimpleServiceDiscovery;
using CameraCompanion.Devices.Storage.NetworkShares;
using Core.Components.Shares;
using Telvonex.Core.Logging;

namespace Services.Components.NetworkShares.Private
{
    /// <summary>
    /// Finds the storage devices on the network with SSDP (every device that is not one of the maker's cameras) and lists
    /// a host's disk shares through Windows networking (NetShareEnum, after connecting to the host's IPC$ with the
    /// credentials).
    /// </summary>
    public class NetworkShareDiscoveryService : INetworkShareDiscoveryService
    {
        private const string MakerManufacturer = "Telvonex";

        // The SSDP search client listens until it is canceled; the discovery page waits for the search to end.
        private static readonly TimeSpan SearchDuration = TimeSpan.FromSeconds(20);

        private readonly ISearchClient searchClient;

        public NetworkShareDiscoveryService(ISearchClient searchClient)
        {
            this.searchClient = searchClient;
        }

        public async Task SearchAsync(Action<NetworkShareDevice> deviceDiscovered, CancellationToken ct)
        {
            var listings = new List<Task>();
            // Linked to the caller's token, so either the caller or the timeout stops the search.
            using (var searchTime = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                searchTime.CancelAfter(SearchDuration);
                await searchClient.SearchAsync(
                    device =>
                    {
                        // A case-insensitive substring match, so any manufacturer text containing
                        // the maker's name is skipped. A device with no manufacturer is kept.
                        if (device.Manufacturer != null && device.Manufacturer.IndexOf(MakerManufacturer, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return;
                        }

                        // The search client reports each device on a task of its own.
                        lock (listings)
                        {
                            listings.Add(ReportDeviceAsync(device, deviceDiscovered));
                        }
                    },
                    SearchOption.AllDevices,
                    searchTime.Token);
            }

            // Waits for the listings started during the search, so every callback has run before
            // SearchAsync completes.
            await Task.WhenAll(listings.ToArray());
        }

        public Task<IEnumerable<string>> ListSharesAsync(string host, string userName, string password)
        {
            return Task.Run(() => ListShares(host, userName, password));
        }

        private async Task ReportDeviceAsync(SsdpDevice device, Action<NetworkShareDevice> deviceDiscovered)
        {
            // The host is taken from the device description URL, and that host is where the shares
            // are looked for.
            string hostAddress = device.DeviceDescriptionAddress.Host;
            IEnumerable<string> shares = Enumerable.Empty<string>();
            bool hasListError = false;
            try
            {
                // No credentials are given, so no IPC$ connection is made and the listing runs
                // with whatever access the process already has.
                shares = await ListSharesAsync(hostAddress, null, null);
            }
            catch (ListSharesException ex)
            {
                // Only ListSharesException is caught here. The device is still reported, with no
                // shares and the error flag set.
                Log.Info("The shares of {0} could not be listed: {1}", hostAddress, ex.Message);
                hasListError = true;
            }

            // When the device gives no address base, falls back to an http address built from the
            // device's address.
            string adminPageAddress = string.IsNullOrEmpty(device.AddressBase) ? "http://" + device.Address : device.AddressBase;
            deviceDiscovered(new NetworkShareDevice(device.Name, device.Manufacturer, device.Address, adminPageAddress, hostAddress,
                device.ModelName, hasListError, shares));
        }

        private static IEnumerable<string> ListShares(string host, string userName, string password)
        {
            string server = @"\\" + host;
            bool connected = false;
            try
            {
                // Credentials are used only when a user name is given. Connecting to IPC$ makes
                // them apply to the NetShareEnum call that follows on that server.
                if (userName != null)
                {
                    var resource = new NetResource { Type = ResourceTypeAny, RemoteName = server + @"\IPC$" };
                    int connectResult = NativeMethods.WNetAddConnection2(resource, password, userName, 0);
                    ThrowOnError(connectResult, host);
                    // Set only after the connection succeeds, so the finally block cancels only a
                    // connection that exists.
                    connected = true;
                }

                IntPtr buffer;
                int entriesRead;
                int totalEntries;
                int resume = 0;
                // With MaxPreferredLength the API allocates one buffer that holds every entry, so
                // a single call reads them all without resuming.
                int result = NativeMethods.NetShareEnum(server, 1, out buffer, MaxPreferredLength, out entriesRead, out totalEntries, ref resume);
                ThrowOnError(result, host);
                try
                {
                    var shares = new List<string>();
                    // The buffer is an array of SHARE_INFO_1 records. Each record is copied out by
                    // offset, strings included, before the buffer is freed.
                    int size = Marshal.SizeOf(typeof(ShareInfo1));
                    for (int i = 0; i < entriesRead; i++)
                    {
                        var info = (ShareInfo1)Marshal.PtrToStructure(IntPtr.Add(buffer, i * size), typeof(ShareInfo1));
                        // Only the low byte holds the share kind. Higher flag bits, such as the
                        // special-share bit, are masked off, so hidden disk shares like C$ count
                        // as disk shares while IPC$ does not.
                        if ((info.Type & ShareTypeMask) == ShareTypeDisk)
                        {
                            shares.Add(info.NetName);
                        }
                    }

                    return shares;
                }
                finally
                {
                    NativeMethods.NetApiBufferFree(buffer);
                }
            }
            catch (DllNotFoundException ex)
            {
                // These libraries exist only on Windows. Elsewhere the call fails here, and the
                // failure becomes a listing failure that ReportDeviceAsync reports as a list
                // error.
                throw new ListSharesException("Shares are listed through Windows networking", ex);
            }
            catch (EntryPointNotFoundException ex)
            {
                throw new ListSharesException("Shares are listed through Windows networking", ex);
            }
            finally
            {
                if (connected)
                {
                    // Forced, so the connection is dropped even if open handles to it remain.
                    NativeMethods.WNetCancelConnection2(server + @"\IPC$", 0, true);
                }
            }
        }

        private static void ThrowOnError(int result, string host)
        {
            // Win32Exception supplies the system's text for the code. For example, a logon failure
            // becomes CredentialsException, a bad network path becomes NoContactException, and any
            // other non-zero code becomes ListSharesException naming the host.
            switch (result)
            {
                case 0:
                    return;
                case ErrorAccessDenied:
                case ErrorLogonFailure:
                case ErrorBadUserName:
                case ErrorInvalidPassword:
                    throw new CredentialsException(new Win32Exception(result).Message);
                case ErrorBadNetPath:
                case ErrorBadNetName:
                case ErrorNoNetwork:
                    throw new NoContactException(new Win32Exception(result).Message);
                default:
                    throw new ListSharesException(string.Format("Listing the shares of {0} failed: {1}", host, new Win32Exception(result).Message));
            }
        }

        private const int MaxPreferredLength = -1;
        private const int ResourceTypeAny = 0;
        private const uint ShareTypeMask = 0xFF;
        private const uint ShareTypeDisk = 0;
        private const int ErrorAccessDenied = 5;
        private const int ErrorBadNetPath = 53;
        private const int ErrorBadNetName = 67;
        private const int ErrorInvalidPassword = 86;
        private const int ErrorNoNetwork = 1222;
        private const int ErrorLogonFailure = 1326;
        private const int ErrorBadUserName = 2202;

        /// <summary>
        /// The field order and Unicode strings must match the native SHARE_INFO_1 layout for the
        /// offset reads above to work.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ShareInfo1
        {
            public string NetName;
            public uint Type;
            public string Remark;
        }

        /// <summary>
        /// Declared as a class rather than a struct, so it is passed as the pointer
        /// WNetAddConnection2 expects. Its field order follows NETRESOURCE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        private static class NativeMethods
        {
            [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
            public static extern int NetShareEnum(string serverName, int level, out IntPtr buffer, int preferredMaximumLength,
                out int entriesRead, out int totalEntries, ref int resumeHandle);

            [DllImport("netapi32.dll")]
            public static extern int NetApiBufferFree(IntPtr buffer);

            [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
            public static extern int WNetAddConnection2(NetResource netResource, string password, string userName, int flags);

            [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
            public static extern int WNetCancelConnection2(string name, int flags, bool force);
        }
    }
}
