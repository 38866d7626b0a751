/*
 * Logs in to a camera by testing one password against the administrator, operator and viewer
 * accounts in turn, reporting the first level that accepts it. Both public entry points share one
 * probing routine: one probes the connection info as given, the other first converts it to its
 * remote form and times the attempt. VapixException and OperationCanceledException become
 * NoContact and Canceled results instead of propagating, and those results carry the
 * remote-converted connection info.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.LogIn.Private
{
    internal class DeviceLogInService : IDeviceLogInService
    {
        private readonly IUserCredentialsVerifier userCredentialsVerifier;
        /// <summary>
        /// Produces the remote form of connection info, used by the remote path and for every error
        /// result.
        /// </summary>
        private readonly IConnectionInfoConverter connectionInfoCoverter;

        public DeviceLogInService(IUserCredentialsVerifier userCredentialsVerifier,
                                  IConnectionInfoConverter connectionInfoCoverter)
        {
            this.userCredentialsVerifier = userCredentialsVerifier;
            this.connectionInfoCoverter = connectionInfoCoverter;
        }

        public async Task<DeviceLogInResult> TryLogInAsync(DeviceConnectionInfo connectionInfo, string password, CancellationToken ct)
        {
            try
            {
                return await TryLogInWithDifferentUsersAsync(connectionInfo, password, ct);
            }
            catch (VapixException ex)
            {
                Log.Info("Could not log in: {0}", ex.Message);
                // The error result reports the remote-converted info even though the attempt used
                // the info as given.
                return new DeviceLogInResult(connectionInfoCoverter.ConvertToRemote(connectionInfo), LogInResultForDevice.NoContact);
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Log in canceled");
                return new DeviceLogInResult(connectionInfoCoverter.ConvertToRemote(connectionInfo), LogInResultForDevice.Canceled);
            }
        }

        public async Task<DeviceLogInResult> TryRemoteLogInAsync(DeviceConnectionInfo deviceConnection, string password, CancellationToken ct)
        {
            Log.Info("Try remote log in: {0}", deviceConnection.SerialNumber);
            // Converted once, outside the try, so the catch blocks report the same connection info
            // that was attempted.
            var deviceConnectionInfo = connectionInfoCoverter.ConvertToRemote(deviceConnection);

            try
            {
                var stopWatch = Stopwatch.StartNew();
                Log.Info("Remote log in started for: {0}", deviceConnectionInfo.SerialNumber);
                var result = await TryLogInWithDifferentUsersAsync(deviceConnectionInfo, password, ct);
                // Elapsed time is logged in seconds, and only when the probe returns; failures and
                // cancellations skip this line.
                Log.Info("Log in completed for: {0} \nelapsed time: {1}", deviceConnectionInfo.SerialNumber, stopWatch.Elapsed.TotalSeconds);
                return result;
            }
            catch (VapixException ex)
            {
                Log.Info("Could not log in to remote camera: {0}", ex.Message);
                return new DeviceLogInResult(deviceConnectionInfo, LogInResultForDevice.NoContact);
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Remote log in canceled");
                return new DeviceLogInResult(deviceConnectionInfo, LogInResultForDevice.Canceled);
            }
        }

        /// <summary>
        /// The order matters: the administrator check runs first, so a password valid for several
        /// accounts yields the highest level. For example, a password rejected as admin and
        /// operator but accepted as viewer costs three awaited calls and returns Viewer. Exceptions
        /// from any check reach the public callers' catch blocks.
        /// </summary>
        private async Task<DeviceLogInResult> TryLogInWithDifferentUsersAsync(DeviceConnectionInfo deviceConnectionInfo, string password, CancellationToken ct)
        {
            if (await userCredentialsVerifier.IsAdminPasswordAsync(deviceConnectionInfo, password, ct))
            {
                return new DeviceLogInResult(deviceConnectionInfo, LogInResultForDevice.Ok, UserAccessLevel.Administrator);
            }
            if (await userCredentialsVerifier.IsOperatorPasswordAsync(deviceConnectionInfo, password, ct))
            {
                return new DeviceLogInResult(deviceConnectionInfo, LogInResultForDevice.Ok, UserAccessLevel.Operator);
            }
            if (await userCredentialsVerifier.IsViewerPasswordAsync(deviceConnectionInfo, password, ct))
            {
                return new DeviceLogInResult(deviceConnectionInfo, LogInResultForDevice.Ok, UserAccessLevel.Viewer);
            }

            // No account accepted the password, so no access level is given.
            return new DeviceLogInResult(deviceConnectionInfo, LogInResultForDevice.InvalidCredentials);
        }
    }
}
