/*
 * Runs one password log in across a set of device connections and merges the per-device outcomes.
 * Each device gets one completion source keyed by serial number. Direct attempts, remote-access
 * attempts for local connections and a discovery service all feed connection infos into
 * add-attempt actions, and the first result reported for a serial number wins. Attempts start as
 * each connection's info task completes, and failures to make contact are held back up to the
 * discovery timeout so discovery can report first. Once every device has a result, the token
 * source is cancelled, the started tasks are awaited and the results are merged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.LogIn.Private
{
    /// <summary>
    ///     Service for starting log in attempts.
    /// </summary>
    /// <remarks>
    ///     Calls device log in service for each device, directly and, for local connections, also through remote access.
    ///     The first result reported for a device is used, later results for that device are ignored.
    ///     Also starts the discover service, which may add further log in attempts for the devices.
    /// </remarks>
    internal class LogInAttemptService : ILogInAttemptService
    {
        /// <summary>
        /// Is given the direct add-attempt action, so connection infos it finds start direct log in
        /// attempts alongside the ones from the passed connections.
        /// </summary>
        private readonly ILogInDiscoveryService logInDiscoveryService;

        private readonly IDeviceLogInService deviceLogInService;
        private readonly IResultMerger resultMerger;
        private readonly IDeviceConnectivityService deviceConnectivityService;
        private readonly IConnectionInfoConverter connectionInfoCoverter;
        /// <summary>
        /// Read once in the constructor. It bounds how long a failed attempt is held back before
        /// reporting, leaving discovery time to report a better result first.
        /// </summary>
        private readonly TimeSpan discoveryTimeout;

        public LogInAttemptService(
            ILogInDiscoveryService logInDiscoveryService,
            IDeviceLogInService deviceLogInService,
            IResultMerger resultMerger,
            IDiscoveryTimeoutSetting discoveryTimeout,
            IDeviceConnectivityService deviceConnectivityService,
            IConnectionInfoConverter connectionInfoCoverter)
        {
            this.logInDiscoveryService = logInDiscoveryService;
            this.deviceLogInService = deviceLogInService;
            this.resultMerger = resultMerger;
            this.deviceConnectivityService = deviceConnectivityService;
            this.connectionInfoCoverter = connectionInfoCoverter;
            this.discoveryTimeout = discoveryTimeout.Timeout;
        }

        /// <summary>
        ///     Starts log in and merges the results of all devices.
        /// </summary>
        /// <param name="password">The password</param>
        /// <returns>The merged log in result.</returns>
        /// <param name="deviceConnections">
        ///     The device connections. Each connection has at most one access method and information is
        ///     given as it becomes known. The connections may have multiple serial number, but the same serial number must not be
        ///     in different connections. There can be multiple connections with empty serial numbers. 
        /// </param>
        /// <param name="cts">The cancellation token source.</param>
        public async Task<LogInAttemptResult> TryLogInAsync(
            string password,
            IEnumerable<AsyncDeviceConnection> deviceConnections,
            CancellationTokenSource cts)
        {
            // Only the password and the connection list are checked; the token source is used
            // without a check.
            Parameter.RequiresNotNull(password, nameof(password));
            Parameter.RequiresNotNull(deviceConnections, nameof(deviceConnections));

            Log.Info("New log in attempt started");

            // Materialized once so the sequence is not enumerated again by the empty check and the
            // later queries.
            var devices = deviceConnections.ToList();

            if (!devices.Any())
            {
                // With no devices there is nothing to attempt, and the result is Ok with
                // administrator access and no connections.
                return new LogInAttemptResult(LogInResult.Ok, UserAccessLevel.Administrator, Enumerable.Empty<DeviceConnectionInfo>());
            }

            // Collects every task started by this attempt, including ones added later from the
            // add-attempt actions, so they can all be awaited before returning.
            var startedTasks = new ConcurrentBag<Task>();

            var logInResults = await LogInAsync(password, devices, startedTasks, cts.Token);

            Log.Info("Finished log in for all devices");

            // Cancelling after every device has a result stops the remaining attempts, delays and
            // discovery. Their late Canceled reports are then ignored, because each completion
            // source already holds a result.
            cts.Cancel();

            // Awaited so that no attempt is still running when the merged result is returned.
            await Task.WhenAll(startedTasks);

            Log.Info("Cleanup done");

            return resultMerger.GetMergedLogInAttemptResult(logInResults);
        }

        private async Task<IEnumerable<DeviceLogInResult>> LogInAsync(
            string password,
            IReadOnlyList<AsyncDeviceConnection> devices,
            ConcurrentBag<Task> startedTasks,
            CancellationToken ct)
        {
            // One completion source per device. The returned task completes only once each of them
            // has received a result.
            var logInAttempts = GetLogInAttempts(devices);

            // Used as concurrent sets of connection infos already started, one for direct attempts
            // and one for remote-access attempts. This lets discovery and the connection tasks
            // report the same info without starting a second attempt on the same path.
            var startedLogInAttempts = new ConcurrentDictionary<DeviceConnectionInfo, int>();
            var startedLogInRemoteAccessAttempts = new ConcurrentDictionary<DeviceConnectionInfo, int>();

            // Re-keyed by serial number because discovered connection infos carry only their
            // serial number to match them to a device.
            var setLogInResult = GetAddLogInAttemptAction(password, logInAttempts.ToDictionary(d => d.Key.SerialNumber, d => d.Value), startedLogInAttempts, startedTasks, ct);

            // Built from the same completion sources as the direct action, only for local
            // connections, so remote and direct results race for the same per-device result.
            var logInRemoteAccessResult = GetAddLogInRemoteAccessAttemptAction(
                password,
                logInAttempts.Where(a => a.Key.IsLocalConnection).ToDictionary(d => d.Key.SerialNumber, d => d.Value),
                startedLogInRemoteAccessAttempts,
                startedTasks,
                ct);

            // Direct attempts start for every device, each as soon as its connection info becomes
            // known.
            startedTasks.Add(StartLogInAttemptsAsync(devices, setLogInResult));
            startedTasks.Add(logInDiscoveryService.StartDiscoveryAsync(setLogInResult, ct));
            // Remote-access attempts run only for local connections, in parallel with the direct
            // ones.
            startedTasks.Add(StartLogInAttemptsAsync(devices.Where(d => d.IsLocalConnection), logInRemoteAccessResult));

            return await Task.WhenAll(logInAttempts.Values.Select(attempt => attempt.Task).ToList());
        }

        private static Dictionary<AsyncDeviceConnection, TaskCompletionSource<DeviceLogInResult>> GetLogInAttempts(
            IEnumerable<AsyncDeviceConnection> devices)
        {
            // Connections are reduced to one per serial number, which also keeps the later
            // re-keying by serial number free of duplicate keys.
            return devices.Distinct((dev1, dev2) => dev1.SerialNumber == dev2.SerialNumber)
                          .ToDictionary(device => device, device => new TaskCompletionSource<DeviceLogInResult>());
        }

        private Action<DeviceConnectionInfo> GetAddLogInAttemptAction(
            string password,
            IDictionary<string, TaskCompletionSource<DeviceLogInResult>> logInAttempts,
            ConcurrentDictionary<DeviceConnectionInfo, int> startedLogInAttempts,
            ConcurrentBag<Task> startedTasks,
            CancellationToken ct)
        {
            return device =>
            {
                // Connection infos whose serial number belongs to no device in this attempt are
                // dropped. For the remote action this also drops every non-local device.
                if (logInAttempts.Keys.All(serialNumber => serialNumber != device.SerialNumber))
                {
                    return;
                }

                // The report action holds no state of its own; the completion sources in the
                // dictionary decide which result wins.
                var reportAction = GetReportAction(logInAttempts);

                // The action can be called concurrently from discovery and the connection tasks;
                // TryAdd lets only the first caller for a given connection info start an attempt.
                if (startedLogInAttempts.TryAdd(device, 0))
                {
                    startedTasks.Add(TryLogInDeviceAsync(device, password, reportAction, ct));
                }
            };
        }

        private Action<DeviceConnectionInfo> GetAddLogInRemoteAccessAttemptAction(
            string password,
            IDictionary<string, TaskCompletionSource<DeviceLogInResult>> logInAttempts,
            ConcurrentDictionary<DeviceConnectionInfo, int> startedLogInAttempts,
            ConcurrentBag<Task> startedTasks,
            CancellationToken ct)
        {
            return device =>
            {
                // Same filtering as the direct action, but the dictionary holds only local
                // connections, so discovery never reaches this path.
                if (logInAttempts.Keys.All(serialNumber => serialNumber != device.SerialNumber))
                {
                    return;
                }

                var reportAction = GetReportAction(logInAttempts);

                if (startedLogInAttempts.TryAdd(device, 0))
                {
                    startedTasks.Add(TryLogInRemoteAccessDeviceAsync(device, password, reportAction, ct));
                }
            };
        }

        private async Task TryLogInRemoteAccessDeviceAsync(DeviceConnectionInfo deviceConnection, string password, Action<DeviceLogInResult> reportAction, CancellationToken ct)
        {
            Log.Info(
                "Start remote log in device {0}, address {1}:{2}",
                deviceConnection.SerialNumber,
                deviceConnection.Address,
                deviceConnection.Port);

            try
            {
                try
                {
                    await LogInRemoteAccessDeviceAsync(deviceConnection, password, reportAction, ct);
                }
                catch (WrongDeviceException)
                {
                    // The failure is held back a full discovery timeout before it is reported, so
                    // that a result from discovery or the other path, if one arrives first, is the
                    // one kept.
                    await Task.Delay(discoveryTimeout, ct);

                    reportAction(new DeviceLogInResult(deviceConnection, LogInResultForDevice.NoContact));
                }
                catch (UnknownDeviceException)
                {
                    // An unknown device is reported as invalid credentials, after the same wait as
                    // a wrong device.
                    await Task.Delay(discoveryTimeout, ct);

                    reportAction(new DeviceLogInResult(deviceConnection, LogInResultForDevice.InvalidCredentials));
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Cancelling while waiting for discovery");

                // Cancellation during the login or the wait lands here. Usually every device
                // already has a result by then, so this report is ignored.
                reportAction(new DeviceLogInResult(connectionInfoCoverter.ConvertToRemote(deviceConnection), LogInResultForDevice.Canceled));
            }
        }

        private async Task LogInRemoteAccessDeviceAsync(DeviceConnectionInfo deviceConnection, string password, Action<DeviceLogInResult> reportAction, CancellationToken ct)
        {
            var stopwatch = Stopwatch.StartNew();

            // The correct password might not be given when making a contact attempt, so use dummy ones instead.
            var networkCredential = new NetworkCredential();

            // A successful contact means the device is reachable directly. This path then reports
            // nothing and leaves the result to the direct attempt; a false or null answer falls
            // through to the remote log in.
            if (await deviceConnectivityService.TryContactDeviceAsync(deviceConnection, networkCredential, ct) == true)
            {
                // The remote connection shall not be used when a direct connection can be done
                Log.Info(
                    "Device {0} is locally accessible on {1}:{2}. Skipping remote access login attempt.",
                    deviceConnection.SerialNumber,
                    deviceConnection.Address,
                    deviceConnection.Port);

                return;
            }

            var logInResult = await deviceLogInService.TryRemoteLogInAsync(deviceConnection, password, ct);

            stopwatch.Stop();

            // Workaround for the case when a wrong device gives no answer and always times out, so the wait in TryLogInAsync isn't needed.
            // Wait so that discovery has a chance to give a better result if contact is still not successful.
            if (logInResult.LogInResult == LogInResultForDevice.NoContact)
            {
                // For example, with a 10 s discovery timeout and a no-contact result after 3 s,
                // the report waits 7 s more. After 12 s the difference is negative and the result
                // is reported at once.
                var timespanUntilTimeout = discoveryTimeout - stopwatch.Elapsed;

                if (timespanUntilTimeout > TimeSpan.Zero)
                {
                    Log.Info("No contact fast - sleeping {0} to give discovery time to finish", timespanUntilTimeout);
                    await Task.Delay(timespanUntilTimeout, ct);
                }
            }

            // Reported whatever the outcome; it is kept only if no other result for this serial
            // number came in first.
            reportAction(logInResult);
        }

        private static Action<DeviceLogInResult> GetReportAction(IDictionary<string, TaskCompletionSource<DeviceLogInResult>> logInAttempts)
        {
            return deviceLogInResult =>
            {
                // TrySetResult succeeds only for the first result per serial number; later ones
                // are logged at debug level and dropped. The indexer depends on the add actions
                // having already filtered out unknown serial numbers.
                if (logInAttempts[deviceLogInResult.DeviceConnectionInfo.SerialNumber].TrySetResult(deviceLogInResult))
                {
                    Log.Info(
                        "Log in result for {0}, using {1}:{2}, result {3}",
                        deviceLogInResult.DeviceConnectionInfo.SerialNumber,
                        deviceLogInResult.DeviceConnectionInfo.Address,
                        deviceLogInResult.DeviceConnectionInfo.Port,
                        deviceLogInResult.LogInResult);
                }
                else
                {
                    Log.Debug(
                        "Ignored log in result for {0}, using {1}:{2}, result {3}",
                        deviceLogInResult.DeviceConnectionInfo.SerialNumber,
                        deviceLogInResult.DeviceConnectionInfo.Address,
                        deviceLogInResult.DeviceConnectionInfo.Port,
                        deviceLogInResult.LogInResult);
                }
            };
        }

        private static Task StartLogInAttemptsAsync(IEnumerable<AsyncDeviceConnection> deviceConnections, Action<DeviceConnectionInfo> addLogInAttemptAction)
        {
            var tryLogInDeviceTasks = new List<Task>();

            foreach (var asyncDeviceConnection in deviceConnections)
            {
                // One task per connection, so a connection whose info is slow to arrive does not
                // hold back the others.
                tryLogInDeviceTasks.Add(CreateTryLogInDeviceAsync(addLogInAttemptAction, asyncDeviceConnection));
            }

            return Task.WhenAll(tryLogInDeviceTasks);
        }

        private static async Task CreateTryLogInDeviceAsync(Action<DeviceConnectionInfo> addLogInAttemptAction, AsyncDeviceConnection asyncDeviceConnection)
        {
            var connectionInfo = await asyncDeviceConnection.DeviceConnectionInfoTask;

            // A connection whose info task yields null starts no attempt on this path, and its
            // result has to come from another path or from discovery.
            if (connectionInfo != null)
            {
                addLogInAttemptAction(connectionInfo);
            }
        }

        private async Task TryLogInDeviceAsync(
            DeviceConnectionInfo deviceConnection,
            string password,
            Action<DeviceLogInResult> reportAction,
            CancellationToken ct)
        {
            Log.Info("Start log in device {0}, address {1}:{2}", deviceConnection.SerialNumber, deviceConnection.Address, deviceConnection.Port);

            try
            {
                try
                {
                    // Handles results and exceptions the same way as the remote-access variant,
                    // but for the direct login.
                    await LogInDeviceAsync(deviceConnection, password, reportAction, ct);
                }
                catch (WrongDeviceException)
                {
                    await Task.Delay(discoveryTimeout, ct);

                    reportAction(new DeviceLogInResult(deviceConnection, LogInResultForDevice.NoContact));
                }
                catch (UnknownDeviceException)
                {
                    await Task.Delay(discoveryTimeout, ct);

                    reportAction(new DeviceLogInResult(deviceConnection, LogInResultForDevice.InvalidCredentials));
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Cancelling while waiting for discovery");

                reportAction(new DeviceLogInResult(connectionInfoCoverter.ConvertToRemote(deviceConnection), LogInResultForDevice.Canceled));
            }
        }

        private async Task LogInDeviceAsync(DeviceConnectionInfo deviceConnection, string password, Action<DeviceLogInResult> reportAction, CancellationToken ct)
        {
            var stopwatch = Stopwatch.StartNew();

            // Unlike the remote variant, there is no contact check first; the direct login is
            // always tried.
            var logInResult = await deviceLogInService.TryLogInAsync(deviceConnection, password, ct);

            stopwatch.Stop();

            // Workaround for the case when a wrong device gives no answer and always times out, so the wait in TryLogInAsync isn't needed.
            // Wait so that discovery has a chance to give a better result if contact is still not successful.
            if (logInResult.LogInResult == LogInResultForDevice.NoContact)
            {
                // Same wait as the remote variant: only the part of the discovery timeout not yet
                // used by the login attempt is waited out.
                var timespanUntilTimeout = discoveryTimeout - stopwatch.Elapsed;

                if (timespanUntilTimeout > TimeSpan.Zero)
                {
                    Log.Info("No contact fast - sleeping {0} to give discovery time to finish", timespanUntilTimeout);
                    await Task.Delay(timespanUntilTimeout, ct);
                }
            }

            reportAction(logInResult);
        }
    }
}
