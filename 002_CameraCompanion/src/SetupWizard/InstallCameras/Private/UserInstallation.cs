/*
 * Puts the admin account named by the admin-user-name setting on a camera with the given password.
 * The built-in root account also gets that password when root still appears to use the default
 * one. All users are listed first. An existing admin is updated, possibly together with root. A
 * missing admin is added, and root follows only when the connection itself uses the default root
 * password. Calls are awaited one after another, and a VapixException from them becomes
 * CameraInstallException.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    using global::Common.Settings;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;
    using Telvonex.Vapix.Users;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Credentials;
    using CameraCompanion.Sites.Access.Password;

    internal class UserInstallation : IUserInstallation
    {
        private readonly IUsersClient usersClient;
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IAdminUserNameSetting adminUserNameSetting;

        public UserInstallation(
            IUsersClient usersClient,
            ICredentialsVerifier credentialsVerifier,
            IAdminUserNameSetting adminUserNameSetting)
        {
            this.usersClient = usersClient;
            this.credentialsVerifier = credentialsVerifier;
            this.adminUserNameSetting = adminUserNameSetting;
        }

        public async Task InstallAdminAsync(InstallCamera camera, string password)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNullOrWhiteSpace(password, nameof(password));
            Log.Info("Installing admin user on camera: {0}", camera);

            try
            {
                VapixDevice device = camera.ToVapixDevice();
                IList<User> result = await this.usersClient.ListAllUsersAsync(device);
                // Matches by exact, case-sensitive name against the setting; an empty list counts
                // as no admin.
                if (AccAdminUserExist(result))
                {
                    Log.Info("Admin user exist");
                    await this.UpdateAccAdminAndRootAsync(device, password);
                }
                else
                {
                    Log.Info("Using root, add acc admin first");
                    await this.AddAdminUserAsync(device, password);

                    // With no admin yet, false makes the check purely local. It is true only when
                    // the connection's password equals the default root password, and no request
                    // goes to the camera.
                    if (await this.ShouldUpdateRootPasswordAsync(device, false))
                    {
                        Log.Info("Update also root user");
                        await this.UpdateRootUserAsync(device, password);
                    }
                }

                Log.Info("Admin user installed on camera {0}", camera);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to list all users on the camera, error: {0}", exception);
                throw new CameraInstallException("Failed to add user", exception);
            }
        }

        private Task UpdateAccAdminAsync(VapixDevice device, string password)
        {
            return this.usersClient.UpdateUserAsync(
                device,
                new User(this.adminUserNameSetting.Value, UserGroup.Admin, true, password));
        }

        private async Task UpdateAccAdminAndRootAsync(VapixDevice device, string password)
        {
            Log.Info("ACC admin user exist");
            if (await this.ShouldUpdateRootPasswordAsync(device, true))
            {
                // In both branches, the account the connection logs in with is updated last.
                if (IsUsingRootUser(device))
                {
                    // Must use correct password in request for device, change ACC admin user first.
                    await this.UpdateAccAdminAsync(device, password);
                    await this.UpdateRootUserAsync(device, password);
                }
                else
                {
                    // Must use correct password in request for device, change root first.
                    await this.UpdateRootUserAsync(device, password);
                    await this.UpdateAccAdminAsync(device, password);
                }
            }
            else
            {
                // Root keeps its password; only the admin account is rewritten.
                await this.UpdateUserAsync(device, this.adminUserNameSetting.Value, password);
            }
        }

        private static bool IsUsingRootUser(VapixDevice device)
        {
            // Plain string equality on the connection's user name; IsUsingAccAdmin does the same
            // against the setting.
            return device.Credentials.UserName == DefaultCredentials.TelvonexUserName;
        }

        private bool IsUsingAccAdmin(VapixDevice device)
        {
            return device.Credentials.UserName == this.adminUserNameSetting.Value;
        }

        private async Task<bool> ShouldUpdateRootPasswordAsync(VapixDevice device, bool accAdminExist)
        {
            if (!accAdminExist)
            {
                return device.Credentials.Password == DefaultCredentials.DefaultTelvonexPassword;
            }

            // Ask camera which user have default password root or acc admin
            string correctUsername = this.IsUsingAccAdmin(device)
                                         ? DefaultCredentials.TelvonexUserName
                                         : this.adminUserNameSetting.Value;

            var allCredentials = new List<NetworkCredential>
                                      {
                                          CreateDefaultRootCredentials(),
                                          new NetworkCredential(correctUsername, device.Credentials.Password)
                                      };

            try
            {
                // The verifier's result is ignored. True means it returned without a
                // VapixException, false that it threw one.
                await this.credentialsVerifier.GetCorrectCredentialsAsync(
                    device.Address,
                    device.Port,
                    allCredentials);
                return true;
            }
            catch (VapixException)
            {
                Log.Info("No valid password for root user");
                return false;
            }
        }

        private static NetworkCredential CreateDefaultRootCredentials()
        {
            return new NetworkCredential(DefaultCredentials.TelvonexUserName, DefaultCredentials.DefaultTelvonexPassword);
        }

        private async Task AddAdminUserAsync(VapixDevice device, string password)
        {
            Log.Info("Creating admin user");
            // Only the added admin gets DefaultCredentials.AdminUserComment; updates through
            // UpdateUserAsync build a User without a comment.
            var adminUser = new User(
                this.adminUserNameSetting.Value,
                UserGroup.Admin,
                true,
                password,
                DefaultCredentials.AdminUserComment);
            await this.usersClient.AddUserAsync(device, adminUser);
        }

        private async Task UpdateRootUserAsync(VapixDevice device, string password)
        {
            await this.UpdateUserAsync(device, DefaultCredentials.TelvonexUserName, password);
        }

        private async Task UpdateUserAsync(VapixDevice device, string username, string password)
        {
            // Every update puts the user in the admin group with the same flag used at creation.
            var user = new User(username, UserGroup.Admin, true, password);
            await this.usersClient.UpdateUserAsync(device, user);
        }

        private bool AccAdminUserExist(IEnumerable<User> result)
        {
            return result.Any(user => this.adminUserNameSetting.Value.Equals(user.Name));
        }
    }
}
