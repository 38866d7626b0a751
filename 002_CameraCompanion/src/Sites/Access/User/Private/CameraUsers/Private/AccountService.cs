/*
 * Reads and changes two fixed accounts, the operator and the viewer, on one device at a time,
 * taking both names from settings. Each operation first lists the device's users through the users
 * client and uses that list to decide whether to add, update, skip or describe an account.
 * Password state is learned separately by logging in as the account with the shared default
 * password through the parameter client. VapixException failures are caught, logged and turned
 * into false results or a one-flag AccountStatesResult, so callers that combine many devices get a
 * value per device instead of an exception.
 */
namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;
    using Telvonex.Vapix.Users;
    using global::Common.Settings;
    using CameraCompanion.Devices.Parameters;
    using CameraCompanion.Sites.Access.Password;
    using User = Telvonex.Vapix.Users.User;
    using UserGroup = Telvonex.Vapix.Users.UserGroup;

    internal class AccountService : IAccountService
    {
        private readonly Telvonex.Vapix.Users.IUsersClient usersClient;
        private readonly IOperatorUserNameSetting operatorUserName;
        private readonly IViewerUserNameSetting viewerUserName;
        private readonly IDeviceParamClient paramClient;

        public AccountService(IUsersClient usersClient, IOperatorUserNameSetting operatorUserName, IViewerUserNameSetting viewerUserName, IDeviceParamClient paramClient)
        {
            this.usersClient = usersClient;
            this.operatorUserName = operatorUserName;
            this.viewerUserName = viewerUserName;
            this.paramClient = paramClient;
        }

        /// <summary>
        /// The users are listed once, and that list serves both accounts, so both states come from
        /// the same snapshot. Further requests are sent only for password probes, one for each
        /// account that exists.
        /// </summary>
        public async Task<AccountStatesResult> GetAccountStatesAsync(VapixDevice device)
        {
            try
            {
                var users = await this.usersClient.ListAllUsersAsync(device);
                AccountInfo operatorAccountInfo = await this.CreateAccountInfoAsync(device, this.operatorUserName.Value, users);
                AccountInfo viewerAccountInfo = await this.CreateAccountInfoAsync(device, this.viewerUserName.Value, users);

                return new AccountStatesResult(operatorAccountInfo, viewerAccountInfo);
            }
            catch(Telvonex.Vapix.VapixException e)
            {
                Log.Warn("Could not get user accounts for device: {0}:{1}, Error: {2}", device.Address, device.Port, e.Message);

                // Any VapixException from the listing lands here, and the single-flag result
                // stands in for both account states.
                return new AccountStatesResult(true);
            }
        }

        /// <summary>
        /// The operator and viewer variants differ only in the name taken from settings and the
        /// comment written to the device. Both go through SetUserAccountAsync.
        /// </summary>
        public Task<bool> AddOrUpdateOperatorAccountAsync(VapixDevice device, string newPassword, bool hasPtzAccess)
        {
            return this.SetUserAccountAsync(
                device,
                this.operatorUserName.Value,
                newPassword,
                hasPtzAccess,
                DefaultCredentials.OperatorUserComment);
        }

        public Task<bool> AddOrUpdateViewerAccountAsync(VapixDevice device, string newPassword, bool hasPtzAccess)
        {
            return this.SetUserAccountAsync(
                device,
                this.viewerUserName.Value,
                newPassword,
                hasPtzAccess,
                DefaultCredentials.ViewerUserComment);
        }

        public async Task<Dictionary<VapixDevice, Task<bool>>> RemoveOperatorAccountsAsync(IEnumerable<VapixDevice> vapixDevices)
        {
            return await this.RemoveUserAccountsAsync(
                vapixDevices,
                device => RemoveUserAccountAsync(device, this.operatorUserName.Value), 
                this.operatorUserName.Value);
        }

        public async Task<Dictionary<VapixDevice, Task<bool>>> RemoveViewerAccountsAsync(IEnumerable<VapixDevice> vapixDevices)
        {
            return await this.RemoveUserAccountsAsync(
                vapixDevices,
                device => RemoveUserAccountAsync(device, this.viewerUserName.Value), 
                this.viewerUserName.Value);
        }

        /// <summary>
        /// User lists are fetched one device after another. Each removal task is started but not
        /// awaited, so removals run while later devices are still being listed, and the caller must
        /// await the tasks in the returned map. A device whose list lacks the user gets no entry,
        /// so it counts as neither success nor failure. A device whose listing fails gets a
        /// completed false task. Example: three devices, the account on the first only and the
        /// second unreachable, give a map of two entries.
        /// </summary>
        private async Task<Dictionary<VapixDevice, Task<bool>>> RemoveUserAccountsAsync(IEnumerable<VapixDevice> vapixDevices, System.Func<VapixDevice, Task<bool>> removeUserDelegate, string userName)
        {
            var removeResults = new Dictionary<VapixDevice, Task<bool>>();
            foreach(var vapixDevice in vapixDevices)
            {
                try
                {
                    var users = await this.usersClient.ListAllUsersAsync(vapixDevice);
                    if(users.Any(u => u.Name == userName))
                    {
                        removeResults.Add(vapixDevice, removeUserDelegate.Invoke(vapixDevice));
                    }
                }
                catch(Telvonex.Vapix.VapixException e)
                {
                    Log.Warn("Could not get user accounts for device: {0}:{1}, Error: {2}", vapixDevice.Address, vapixDevice.Port, e.Message);
                    removeResults.Add(vapixDevice, Task.FromResult(false));
                }
            }

            return removeResults;
        }

        private async Task<bool> SetUserAccountAsync(
            VapixDevice device,
            string userName,
            string newPassword,
            bool hasPtzAccess,
            string userComment)
        {
            try
            {
                var users = await this.usersClient.ListAllUsersAsync(device);
                User existingUser = users.FirstOrDefault(u => u.Name == userName);
                // The same User value is sent whether the account is added or updated. It is
                // always in the viewer group and carries the given PTZ flag, password and comment.
                // The list lookup only chooses which call is made.
                User user = new User(userName, UserGroup.Viewer, hasPtzAccess, newPassword, userComment);
                if(null == existingUser)
                {
                    await this.usersClient.AddUserAsync(device, user);
                    Log.Info("Added user '{0}' on device: {1}:{2}", userName, device.Address, device.Port);
                }
                else
                {
                    await this.usersClient.UpdateUserAsync(device, user);
                    Log.Info("Updated user '{0}' on device: {1}:{2}", userName, device.Address, device.Port);
                }

                return true;
            }
            catch(Telvonex.Vapix.VapixException e)
            {
                Log.Warn("Could not set user account '{0}' for device: {1}:{2}, Error: {3}", userName, device.Address, device.Port, e.Message);

                return false;
            }
        }

        private async Task<bool> RemoveUserAccountAsync(VapixDevice device, string userName)
        {
            try
            {
                // There is no presence check here because RemoveUserAccountsAsync calls this only
                // for devices whose user list contained the name.
                await this.usersClient.RemoveUserAsync(device, userName);
                Log.Info("Removed user '{0}' on device: {1}:{2}", userName, device.Address, device.Port);

                return true;
            }
            catch(Telvonex.Vapix.VapixException e)
            {
                Log.Warn("Could not remove user account '{0}' for device: {1}:{2}, Error: {3}", userName, device.Address, device.Port, e.Message);

                return false;
            }
        }

        /// <summary>
        /// The name is matched exactly and case-sensitively against the list that was already
        /// fetched. A missing account yields an AccountInfo built from false alone, with no probe.
        /// An existing account carries the probe result and the PTZ flag read from the list.
        /// </summary>
        private async Task<AccountInfo> CreateAccountInfoAsync(VapixDevice device, string userName, IEnumerable<User> users)
        {
            User user = users.FirstOrDefault(u => u.Name == userName);
            if(null == user)
            {
                return new AccountInfo(false);
            }

            bool hasPassword = await HasPasswordAsync(device, userName);

            return new AccountInfo(hasPassword, user.HasPtzPrivileges);
        }

        private async Task<bool> HasPasswordAsync(VapixDevice device, string userName)
        {
            // Use the specific users credentials against the device.
            var credentials = new NetworkCredential(userName, DefaultCredentials.DefaultTelvonexPassword);
            // The new device value keeps the address and port but uses the account's own
            // credentials, so the device's stored credentials play no part in the probe.
            var userDevice = new VapixDevice(device.Address, device.Port, credentials);
            var parameters = new List<string> { Telvonex.Vapix.Parameters.Properties.System.SerialNumber };
            try
            {
                // No cancellation token is passed, so the probe runs until the client finishes or
                // throws.
                await this.paramClient.GetParametersAsync(userDevice, parameters, System.Threading.CancellationToken.None);

                return false; // The default password was accepted, so the user has no own password.
            }
            catch(VapixException)
            {
                // The default password got rejected, so this user has its own password.
                return true;
            }
        }
    }
}
