/*
 * Builds the list of candidate connections for the cameras of an internet site, with one pending
 * connection for each usable address. For each camera it adds ready-made connections from the
 * local, external, host name and manual address and port pairs. It then adds connections whose
 * endpoint comes from an SRV lookup, one for the host name and one for a manual address that is
 * not a literal IP address. Ready-made entries wrap an already completed task, while looked-up
 * entries wrap a lookup task that is already running and yields null on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites.Private.Srv;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class InternetSiteConnectionService : IInternetSiteConnectionService
    {
        #region Fields

        private readonly ISrvRecordService srvRecordService;
        #endregion

        /// <summary>
        /// Constructor, uses dependency injection.
        /// </summary>
        public InternetSiteConnectionService(
            ISrvRecordService srvRecordService)
        {
            this.srvRecordService = srvRecordService;
        }

        /// <inheritdoc />
        public IEnumerable<AsyncDeviceConnection> GetConnections(InternetSite internetSite, CancellationToken ct)
        {
            Parameter.RequiresNotNull(internetSite, nameof(internetSite));
            // Cameras with the same serial number are collapsed, so each serial number yields one
            // set of connections.
            var cameras = internetSite.Cameras.Distinct((cam1, cam2) => cam1.SerialNumber == cam2.SerialNumber);
            return GetConnections(cameras, ct);
        }

        /// <inheritdoc />
        public IEnumerable<AsyncDeviceConnection> GetConnections(IEnumerable<InternetCamera> cameras, CancellationToken ct)
        {
            // The list is filled eagerly, with entries per camera in this order: local, external,
            // host name, manual, looked-up host name, looked-up manual.
            var asyncDeviceConnections = new List<AsyncDeviceConnection>();
            foreach (var camera in cameras)
            {
                TryAddLocalConnection(camera, asyncDeviceConnections);
                TryAddExternalConnection(camera, asyncDeviceConnections);
                TryAddHostnameConnection(camera, asyncDeviceConnections);
                TryAddManualConnection(camera, asyncDeviceConnections);
                // The two lookup steps start their SRV queries here, while the list is being
                // built, so the returned list can hold tasks that are still running and observe
                // ct.
                TryAddResolvedHostnameConnection(camera, asyncDeviceConnections, ct);
                TryAddResolvedManualConnection(camera, asyncDeviceConnections, ct);
            }

            return asyncDeviceConnections;
        }

        private static void TryAddLocalConnection(InternetCamera siteDevice, IList<AsyncDeviceConnection> asyncDeviceConnections)
        {
            var info = CreateDeviceConnection(siteDevice.SerialNumber, siteDevice.LocalAddress, siteDevice.LocalPort);
            AddConnection(info, asyncDeviceConnections);
        }

        private static void TryAddExternalConnection(InternetCamera siteDevice, IList<AsyncDeviceConnection> asyncDeviceConnections)
        {
            var info = CreateDeviceConnection(siteDevice.SerialNumber, siteDevice.ExternalAddress, siteDevice.ExternalPort);
            AddConnection(info, asyncDeviceConnections);
        }

        private static void TryAddHostnameConnection(InternetCamera siteDevice, IList<AsyncDeviceConnection> asyncDeviceConnections)
        {
            // The host name is paired with the external port, and it is skipped like the others
            // when that port is missing or 0.
            var info = CreateDeviceConnection(siteDevice.SerialNumber, siteDevice.HostName, siteDevice.ExternalPort);
            AddConnection(info, asyncDeviceConnections);
        }

        private static void TryAddManualConnection(InternetCamera siteDevice, IList<AsyncDeviceConnection> asyncDeviceConnections)
        {
            var info = CreateDeviceConnection(siteDevice.SerialNumber, siteDevice.ManualAddress, siteDevice.ManualPort);
            AddConnection(info, asyncDeviceConnections);
        }

        private void TryAddResolvedHostnameConnection(InternetCamera siteDevice, IList<AsyncDeviceConnection> asyncDeviceConnections, CancellationToken ct)
        {
            if (siteDevice.HostName == null)
            {
                return;
            }

            // Only a null host name skips the lookup; an empty or blank string still starts one,
            // unlike the checks in CreateDeviceConnection.
            asyncDeviceConnections.Add(new AsyncDeviceConnection(siteDevice.SerialNumber, ResolveConnectionAsync(siteDevice.SerialNumber, siteDevice.HostName, ct)));
        }

        private void TryAddResolvedManualConnection(InternetCamera siteDevice, IList<AsyncDeviceConnection> asyncDeviceConnections, CancellationToken ct)
        {
            if (siteDevice.ManualAddress == null)
            {
                return;
            }

            // A manual address that already parses as an IPv4 or IPv6 literal gets no lookup,
            // because TryAddManualConnection has already added it when a port is set.
            if (IPAddress.TryParse(siteDevice.ManualAddress, out var address))
            {
                Log.Info("Manual address was already an IP address {0}", siteDevice.ManualAddress);
                return; // nothing to do, already an ip of any kind
            }

            asyncDeviceConnections.Add(new AsyncDeviceConnection(siteDevice.SerialNumber, ResolveConnectionAsync(siteDevice.SerialNumber, siteDevice.ManualAddress, ct)));
        }

        private async Task<DeviceConnectionInfo> ResolveConnectionAsync(string serialNumber, string hostName,CancellationToken ct)
        {
            // The port of the result comes from the SRV answer, not from any port stored on the
            // camera.
            var result = await srvRecordService.GetSrvRecordAsync(hostName, ct);
            if (!result.IsSuccessful)
            {
                // A failed lookup completes the task with null instead of throwing, so consumers
                // of AsyncDeviceConnection must allow a null result.
                return null;
            }
            return new DeviceConnectionInfo(serialNumber, result.IpEndPoint.Address.ToString(), result.IpEndPoint.Port);
        }

        private static DeviceConnectionInfo CreateDeviceConnection(string serialNumber,string address, int? port)
        {
            if (string.IsNullOrWhiteSpace(address) || !port.HasValue || port.Value == 0)
            {
                return null;
            }

            return new DeviceConnectionInfo(serialNumber, address, port.Value);
        }

        /// <summary>
        /// Overload for IPAddress values: null gives null, and anything else is turned into its
        /// string form and goes through the same address and port checks.
        /// </summary>
        private static DeviceConnectionInfo CreateDeviceConnection(string serialNumber,IPAddress address, int? port)
        {
            if (address == null)
            {
                return null;
            }

            return CreateDeviceConnection(serialNumber, address.ToString(), port);
        }

        private static void AddConnection(DeviceConnectionInfo connectionInfo, IList<AsyncDeviceConnection> asyncDeviceConnections)
        {
            if (connectionInfo != null)
            {
                // Ready-made entries get a completed task, so every entry has the same task-based
                // shape as the looked-up ones.
                asyncDeviceConnections.Add(new AsyncDeviceConnection(connectionInfo.SerialNumber, TaskBuilder.FromResult(connectionInfo))); 
            }
        }        
    }
}
