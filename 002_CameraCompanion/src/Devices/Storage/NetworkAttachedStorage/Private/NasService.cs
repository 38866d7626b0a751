/*
 * Sets up a supported NAS for the cameras in two steps: BuildNasConfigurationAsync only reads the
 * NAS and plans a user and quota for each new camera, and ConfigureNasAsync then applies that plan
 * with the API and login token the plan carries. Which API speaks to a host comes from the
 * selector, and any failure to find one is taken as an unsupported NAS. Failures of a known kind
 * are turned into a NasCommunicationResult rather than thrown. Removing a camera logs in with the
 * camera's own credentials and deletes its user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Private
{
    /// <summary>
    /// Configures a QNAP or Buffalo NAS for the cameras through its web interface: each new camera gets a user of its own
    /// ("cc" and its serial number) with a new password, read and write access to the share, and an equal part of the
    /// volume's free room (with what their users hold already) as its quota. Cameras that record there already keep
    /// their users and quotas.
    /// </summary>
    internal class NasService : INasService
    {
        /// <summary>The least room a camera is given on the NAS.</summary>
        internal const int MinimumQuotaSizeMB = 1024;

        private const string UserNamePrefix = "cc";
        /// <summary>
        /// Length of each generated camera password.
        /// </summary>
        private const int PasswordLength = 16;

        private readonly INasApiSelector nasApiSelector;

        public NasService(INasApiSelector nasApiSelector)
        {
            this.nasApiSelector = nasApiSelector;
        }

        /// <summary>
        /// A host that fails detection counts as not configurable rather than throwing.
        /// </summary>
        public async Task<bool> IsAutoConfigurableNasAsync(string host, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(host, nameof(host));
            return await GetApiAsync(host, ct) != null;
        }

        /// <summary>
        /// Uses the selector's cache only, with no network call, so a host never looked up gives
        /// false.
        /// </summary>
        public bool IsAutoConfigurableNasFromCache(string host)
        {
            Parameter.RequiresNotNullOrWhiteSpace(host, nameof(host));
            return nasApiSelector.GetNasApiFromCache(host) != null;
        }

        /// <summary>
        /// Logs in only to test the credentials; the token is dropped.
        /// </summary>
        public async Task<NasCommunicationResult> ValidateCredentialsAsync(NetworkCredential adminCredentials, string host, CancellationToken ct)
        {
            Parameter.RequiresNotNull(adminCredentials, nameof(adminCredentials));
            var api = await GetApiAsync(host, ct);
            if (api == null)
            {
                return NasCommunicationResult.UnsupportedNasError;
            }

            try
            {
                await api.GetNasDeviceTokenAsync(host, adminCredentials, ct);
                return NasCommunicationResult.Success;
            }
            catch (Exception e) when (IsNasFailure(e))
            {
                return Result(e);
            }
        }

        /// <summary>
        /// Reads the NAS and changes nothing on it; duplicate cameras with the same serial number
        /// keep the first one.
        /// </summary>
        public async Task<NasConfiguration> BuildNasConfigurationAsync(string host, NetworkCredential adminCredentials, string shareName,
            IEnumerable<CameraNasInfo> cameras, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(host, nameof(host));
            Parameter.RequiresNotNull(adminCredentials, nameof(adminCredentials));
            Parameter.RequiresNotNullOrWhiteSpace(shareName, nameof(shareName));
            Parameter.RequiresNotNull(cameras, nameof(cameras));

            var cameraList = cameras.GroupBy(camera => camera.SerialNumber).Select(group => group.First()).ToList();
            var api = await GetApiAsync(host, ct);
            if (api == null)
            {
                return new NasConfiguration(NasCommunicationResult.UnsupportedNasError);
            }

            try
            {
                var token = await api.GetNasDeviceTokenAsync(host, adminCredentials, ct);
                var share = await api.GetShareInfoAsync(token, shareName, ct);
                // The share's room comes from the volume it lives on, matched by VolumeId.
                var volume = (await api.ListVolumesAsync(token, ct)).FirstOrDefault(v => v.VolumeId == share.VolumeId);
                if (volume == null)
                {
                    Log.Warn("The NAS {0} does not list the volume {1} of the share {2}.", host, share.VolumeId, shareName);
                    return new NasConfiguration(NasCommunicationResult.CommunicationError);
                }

                // User names are compared without regard to case, so a camera user differing only
                // by case is found as already on the NAS.
                var nasUsers = (await api.ListUsersAsync(token, ct)).ToDictionary(user => user.UserName, StringComparer.OrdinalIgnoreCase);
                var newCameras = cameraList.Where(camera => camera.IsNewCamera).ToList();
                // Quota already held by the new cameras' existing users is added back to the free
                // room, since those users are given a new quota.
                var heldByCameras = newCameras.Select(camera => UserName(camera)).Where(nasUsers.ContainsKey)
                    .Sum(name => Math.Max(0, nasUsers[name].QuotaSizeMB));
                // Free room plus held quota is split equally over the new cameras, e.g. 10000 MB
                // free plus 2048 MB held over 3 cameras gives 4016 MB each; with no new cameras
                // the divisor is 1.
                var quotaSizeMB = (Math.Max(0, volume.FreeSizeMB) + heldByCameras) / Math.Max(1, newCameras.Count);
                // Below 1024 MB per camera nothing is planned and the result is
                // NotEnoughRoomError.
                if (quotaSizeMB < MinimumQuotaSizeMB)
                {
                    Log.Warn("The volume of {0} on {1} leaves {2} MB per camera.", shareName, host, quotaSizeMB);
                    return new NasConfiguration(NasCommunicationResult.NotEnoughRoomError);
                }

                // The Select runs lazily; the NasConfiguration constructor lists it once, so each
                // camera gets exactly one password.
                var users = newCameras.Select(camera =>
                {
                    var name = UserName(camera);
                    NasUser nasUser;
                    var isOnNas = nasUsers.TryGetValue(name, out nasUser);
                    return new NasCameraUser(camera.SerialNumber, name, NewPassword(), quotaSizeMB,
                        isOnNas ? Math.Max(0, nasUser.QuotaUsedSizeMB) : 0, isOnNas);
                });

                Log.Info("NAS {0}: {1} camera users with {2} MB each on {3}.", host, newCameras.Count, quotaSizeMB, shareName);
                return new NasConfiguration(api, token, shareName, users);
            }
            catch (Exception e) when (IsNasFailure(e))
            {
                Log.Warn("Could not read the NAS {0}: {1}", host, e);
                return new NasConfiguration(Result(e));
            }
        }

        /// <summary>
        /// Applies the plan in order: turn on quotas if off (default 1024 MB), add users not on the
        /// NAS, modify those that are, then turn off the share's recycle bin. A plan that already
        /// failed is passed through.
        /// </summary>
        public async Task<ConfigureNasResult> ConfigureNasAsync(NasConfiguration nasConfiguration, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasConfiguration, nameof(nasConfiguration));
            if (nasConfiguration.NasCommunicationResult != NasCommunicationResult.Success)
            {
                return new ConfigureNasResult(nasConfiguration.NasCommunicationResult, null);
            }

            var api = nasConfiguration.Api;
            var token = nasConfiguration.Token;
            var shares = new[] { nasConfiguration.ShareName };
            var users = nasConfiguration.UsersToAddOrModify;
            try
            {
                if (!await api.IsQuotaEnabledAsync(token, ct))
                {
                    await api.EnableQuotaAsync(token, MinimumQuotaSizeMB, ct);
                }

                // Both lists are passed even when empty; each user gets read and write access to
                // the one share only.
                await api.AddUsersAsync(token, users.Where(user => !user.IsOnNas)
                    .Select(user => new NewNasUser(user.UserName, user.Password, user.QuotaSizeMB, shares)).ToList(), ct);
                await api.ModifyUsersAsync(token, users.Where(user => user.IsOnNas)
                    .Select(user => new NewNasUser(user.UserName, user.Password, user.QuotaSizeMB, shares)).ToList(), ct);

                await api.DisableRecycleBinAsync(token, nasConfiguration.ShareName, ct);
            }
            catch (Exception e) when (IsNasFailure(e))
            {
                Log.Warn("Could not configure the NAS {0}: {1}", token.Host, e);
                return new ConfigureNasResult(Result(e), null);
            }

            // Every planned user is returned with its new password, whether added or modified.
            return new ConfigureNasResult(NasCommunicationResult.Success,
                users.Select(user => new CameraNasUser(user.CameraSerialNumber, user.UserName, user.Password)));
        }

        /// <summary>
        /// Errors are not caught here: an unsupported host throws NasException, and login or delete
        /// failures propagate.
        /// </summary>
        public async Task DeleteCameraFromNasAsync(CameraNasInfo camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(camera.Credentials, nameof(camera.Credentials));

            var api = await GetApiAsync(camera.Host, ct);
            if (api == null)
            {
                throw new NasException("The NAS " + camera.Host + " cannot be configured by the program.");
            }

            var token = await api.GetNasDeviceTokenAsync(camera.Host, camera.Credentials, ct);
            // The user deleted is always the generated name, because the CameraNasInfo built here
            // is marked new.
            await api.DeleteUsersAsync(token, new[] { UserName(new CameraNasInfo(camera.SerialNumber, true)) }, ct);
        }

        /// <summary>
        /// Failures of a known kind become null and are logged; other exceptions propagate.
        /// </summary>
        private async Task<INasApi> GetApiAsync(string host, CancellationToken ct)
        {
            try
            {
                return await nasApiSelector.GetNasApiAsync(host, ct);
            }
            catch (Exception e) when (IsNasFailure(e))
            {
                Log.Info("The host {0} is not a NAS the program configures: {1}", host, e.Message);
                return null;
            }
        }

        /// <summary>
        /// An existing camera with a user name keeps it; otherwise the name is the prefix plus the
        /// lowercased serial, e.g. "ABC123" becomes "ccabc123".
        /// </summary>
        private static string UserName(CameraNasInfo camera)
        {
            return !camera.IsNewCamera && camera.Credentials != null && !string.IsNullOrEmpty(camera.Credentials.UserName)
                ? camera.Credentials.UserName
                : UserNamePrefix + camera.SerialNumber.ToLowerInvariant();
        }

        private static string NewPassword()
        {
            // Letters and digits that look alike (l, o, I, O, 0, 1) are left out.
            const string characters = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            // Each character is drawn with RandomNumberGenerator.GetInt32, a cryptographic
            // generator giving each character the same chance.
            return new string(Enumerable.Range(0, PasswordLength)
                .Select(i => characters[RandomNumberGenerator.GetInt32(characters.Length)]).ToArray());
        }

        /// <summary>
        /// Only these exception types count as NAS failures; others, such as
        /// OperationCanceledException from the token, reach the caller.
        /// </summary>
        private static bool IsNasFailure(Exception e)
        {
            return e is NasException || e is WebException || e is System.Net.Http.HttpRequestException || e is TimeoutException;
        }

        /// <summary>
        /// A refused login maps to InvalidCredentialsError; any other NAS failure to
        /// CommunicationError.
        /// </summary>
        private static NasCommunicationResult Result(Exception e)
        {
            return e is NasAuthenticationException ? NasCommunicationResult.InvalidCredentialsError : NasCommunicationResult.CommunicationError;
        }
    }
}
