/*
 * Checks whether a password works for the admin, operator or viewer user on a camera. It logs in
 * with those credentials and reads the device's serial number parameter. A successful read must
 * return the expected serial, or a WrongDeviceException is raised; rejected credentials yield
 * false. User names come from injected settings, and every check goes through CreateVapixDevice
 * and TryLogInAsync.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.LogIn;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;

namespace CameraCompanion.Sites.Access.User.Private
{
    internal class UserCredentialsVerifier : IUserCredentialsVerifier
    {
        private readonly IDeviceParamClient paramClient;
        private readonly IAdminUserNameSetting adminUserName;
        private readonly IOperatorUserNameSetting operatorUserName;
        private readonly IViewerUserNameSetting viewerUserName;

        public UserCredentialsVerifier(IDeviceParamClient paramClient, IAdminUserNameSetting adminUserName, IOperatorUserNameSetting operatorUserName,
            IViewerUserNameSetting viewerUserName)
        {
            this.paramClient = paramClient;
            this.adminUserName = adminUserName;
            this.operatorUserName = operatorUserName;
            this.viewerUserName = viewerUserName;
        }

        /// <summary>
        /// Returns the task from CheckAccessAsync directly, using the admin user name from
        /// settings. The operator check below is identical apart from using the operator name.
        /// </summary>
        public Task<bool> IsAdminPasswordAsync(DeviceConnectionInfo deviceConnectionInfo, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(deviceConnectionInfo);
            Log.Debug("Checking admin password for {0}", deviceConnectionInfo.SerialNumber);
            return CheckAccessAsync(deviceConnectionInfo, adminUserName.Value, password, ct);
        }

        public Task<bool> IsOperatorPasswordAsync(DeviceConnectionInfo deviceConnectionInfo, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(deviceConnectionInfo);
            Log.Debug("Checking operator password for {0}", deviceConnectionInfo.SerialNumber);
            return CheckAccessAsync(deviceConnectionInfo, operatorUserName.Value, password, ct);
        }

        /// <summary>
        /// Unlike CheckAccessAsync, rejected credentials count as false only when the exception
        /// carries the expected serial number. Otherwise an UnknownDeviceException wraps it,
        /// because the rejection may have come from a different device.
        /// </summary>
        public async Task<bool> IsViewerPasswordAsync(DeviceConnectionInfo deviceConnectionInfo, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(deviceConnectionInfo);

            Log.Debug("Checking viewer password for {0}", deviceConnectionInfo.SerialNumber);
            var vapixDevice = CreateVapixDevice(deviceConnectionInfo, viewerUserName.Value, password);

            try
            {
                var serialNumber = await TryLogInAsync(vapixDevice, ct);

                if (deviceConnectionInfo.SerialNumber == serialNumber)
                {
                    return true;
                }

                Log.Info("Serial numbers do not match. Found: {0}, Expected: {1}", serialNumber, deviceConnectionInfo.SerialNumber);
                // This is thrown inside the try block but is not caught by the handler below, so
                // it reaches the caller.
                throw new WrongDeviceException("Serial numbers do not match");
            }
            catch (InvalidCredentialsException ex)
            {
                if (deviceConnectionInfo.SerialNumber == ex.SerialNumber)
                {
                    Log.Info("Invalid credentials for viewer user {0}.", ex.SerialNumber);
                    return false;
                }

                Log.Info("Serial numbers do not match. Found: {0}, Expected: {1}", ex.SerialNumber, deviceConnectionInfo.SerialNumber);
                throw new UnknownDeviceException("Might be the wrong device.", ex);
            }
        }

        /// <summary>
        /// Any exception other than InvalidCredentialsException, including the WrongDeviceException
        /// below, propagates to the caller.
        /// </summary>
        private async Task<bool> CheckAccessAsync(DeviceConnectionInfo deviceConnectionInfo, string userName, string password, CancellationToken ct)
        {
            var vapixDevice = CreateVapixDevice(deviceConnectionInfo, userName, password);

            try
            {
                var serialNumber = await TryLogInAsync(vapixDevice, ct);

                // The comparison is exact and case-sensitive against an upper-cased read value, so
                // the expected serial must be upper case to match. For example, an expected abc12
                // never equals ABC12.
                if (deviceConnectionInfo.SerialNumber == serialNumber)
                {
                    return true;
                }

                throw new WrongDeviceException(string.Format("Serial numbers do not match Expected: {0}, Actual: {1}",
                    deviceConnectionInfo.SerialNumber, serialNumber));
            }
            catch (InvalidCredentialsException)
            {
                Log.Info("Invalid credentials for " + userName + " user");
                return false;
            }
        }

        private static VapixDevice CreateVapixDevice(DeviceConnectionInfo deviceConnectionInfo, string userName, string password)
        {
            // Each check builds its own VapixDevice from the connection's address and port, with
            // the given user name and password.
            var credentials = new NetworkCredential(userName, password);
            return new VapixDevice(deviceConnectionInfo.Address, deviceConnectionInfo.Port, credentials);
        }

        /// <summary>
        /// Reading the single SerialNumber parameter doubles as the login test. The value is
        /// upper-cased with the invariant culture before callers compare it.
        /// </summary>
        private async Task<string> TryLogInAsync(VapixDevice device, CancellationToken ct)
        {
            Log.Debug("Try to log in by getting serial number: {0}", device.Address);
            var parameters = await paramClient.GetParametersAsync(device, new[] { Telvonex.Vapix.Parameters.Properties.System.SerialNumber }, ct);
            return parameters[Telvonex.Vapix.Parameters.Properties.System.SerialNumber].ToUpperInvariant();
        }
    }
}
