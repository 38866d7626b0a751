/*
 * Changing the site password happens in two steps. First, the administrator user on each physical
 * camera, taken as one entry per serial number, gets the new password, with all cameras tried in
 * parallel. Then, if at least one camera accepted it, the new password is stored as the site
 * password and becomes the credentials of every camera entry on those cameras, and PasswordChanged
 * is raised. Cameras that failed keep their old credentials. The per-camera results, failures
 * included, go back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Users;

namespace CameraCompanion.Sites.Access.Password.Private
{
    /// <summary>
    /// Changes the site password: the password of the administrator account on every camera of the site, then the site
    /// password that the cameras are reached with. The default camera password means that the site has no password.
    /// </summary>
    internal class ChangePasswordService : IChangePasswordService
    {
        private readonly IPasswordService passwordService;
        private readonly ICameraService cameraService;
        private readonly IUsersClient usersClient;
        private readonly IAdminUserNameSetting adminUserName;

        public ChangePasswordService(IPasswordService passwordService, ICameraService cameraService, IUsersClient usersClient, IAdminUserNameSetting adminUserName)
        {
            this.passwordService = passwordService;
            this.cameraService = cameraService;
            this.usersClient = usersClient;
            this.adminUserName = adminUserName;
        }

        public event EventHandler<PasswordChangedEventArgs> PasswordChanged;

        public bool IsPasswordProtected
        {
            // The site counts as unprotected while its password equals the default camera
            // password.
            get { return passwordService.Password != DefaultCredentials.DefaultTelvonexPassword; }
        }

        public async Task<IList<ChangePasswordResult>> ChangePasswordAsync(string newPassword)
        {
            // Several camera entries can share one serial number, so they are grouped and the
            // password is changed once per physical camera, using the first entry of each group.
            var devices = cameraService.Cameras.GroupBy(camera => camera.SerialNumber).ToList();
            Log.Info("Changing the administrator password on {0} cameras", devices.Count);
            var results = await Task.WhenAll(devices.Select(device => ChangeAdminPasswordAsync(device.First(), newPassword)));

            // If no camera reported Ok, nothing is stored and no event is raised. The caller only
            // sees the failure results.
            var changed = results.Where(result => result.ResultType == ChangePasswordResultType.Ok).ToList();
            if (changed.Any())
            {
                // The existing SavePassword choice is kept, so a saved password is replaced by the
                // new one and an unsaved one stays unsaved.
                passwordService.SetPassword(newPassword, passwordService.SavePassword);
                // For example, with entries of serials A, A and B, where A succeeded and B had no
                // contact, both A entries get the new password and B keeps its old one.
                foreach (var camera in devices.Where(device => changed.Any(result => result.Camera.SerialNumber == device.Key)).SelectMany(device => device))
                {
                    cameraService.ChangePassword(camera.Id, newPassword);
                }

                // The first argument tells handlers whether the new password is the default one,
                // meaning the site is now unprotected.
                OnPasswordChanged(new PasswordChangedEventArgs(newPassword == DefaultCredentials.DefaultTelvonexPassword, newPassword));
            }

            return results;
        }

        private async Task<ChangePasswordResult> ChangeAdminPasswordAsync(Camera camera, string newPassword)
        {
            // The camera is reached with its current credentials, since the old password is needed
            // to set the new one.
            var device = new VapixDevice(camera.Address, camera.Port, camera.Credentials);
            try
            {
                // Updates the administrator user named by the setting to the new password. The
                // catch clauses below are tried in order, so the two specific result types are
                // picked before the general CameraError.
                await usersClient.UpdateUserAsync(device, new Telvonex.Vapix.Users.User(adminUserName.Value, UserGroup.Admin, true, newPassword, DefaultCredentials.AdminUserComment));
                return new ChangePasswordResult(camera, ChangePasswordResultType.Ok);
            }
            catch (NoContactException e)
            {
                Log.Warn("Could not reach camera {0}: {1}", camera.SerialNumber, e.Message);
                return new ChangePasswordResult(camera, ChangePasswordResultType.NoContact);
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn("Camera {0} refused the credentials: {1}", camera.SerialNumber, e.Message);
                return new ChangePasswordResult(camera, ChangePasswordResultType.InvalidCredentials);
            }
            catch (VapixException e)
            {
                Log.Warn("Could not change the administrator password on camera {0}: {1}", camera.SerialNumber, e.Message);
                return new ChangePasswordResult(camera, ChangePasswordResultType.CameraError);
            }
        }

        private void OnPasswordChanged(PasswordChangedEventArgs e)
        {
            var handler = PasswordChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
