/*
 * Talks to a Buffalo NAS by posting JSON command bodies over HTTP on port 80 and turning the
 * replies into results. Each device call follows the same path: check arguments, cast the
 * NasDeviceToken's Token back to a NetworkCredential, build the URI and body with the post-data
 * builder, post with the web client, then hand the reply string to the response parser. The
 * credentials travel twice per request, once as the HTTP credential and once as a NasCredential
 * inside the body. GetNasDeviceTokenAsync has to produce the token before any other device call,
 * since every other device call depends on that token's shape. Quota and service calls never reach
 * the device.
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
using Common.Net;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    /// <summary>
    /// Keeps no per-device state beyond the three injected collaborators; host, port and
    /// credentials come from the token passed to each call.
    /// </summary>
    public class BuffaloNasApi : IBuffaloNasApi, INasApi
    {
        /// <summary>
        /// Sent with every POST, including the verification probe.
        /// </summary>
        private const string ContentTypeJson = "application/json";
        /// <summary>
        /// Used by VerifyAsync and baked into every token from GetNasDeviceTokenAsync, so later
        /// calls reach the same port.
        /// </summary>
        private const int DefaultApiPort = 80;

        /// <summary>
        /// Extra last argument to PostStringAsync for add and modify; calls that omit a time span
        /// use the overload without it.
        /// </summary>
        private static readonly TimeSpan AddUserModifyUserTimeSpan = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Passed only by DeleteUsersAsync.
        /// </summary>
        private static readonly TimeSpan DeleteUsersTimeSpan = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Passed only by ChangePasswordAsync, which gets 40 seconds against 60 for the user batch
        /// calls.
        /// </summary>
        private static readonly TimeSpan ChangePasswordTimeSpan = TimeSpan.FromSeconds(40);

        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        /// <summary>
        /// Builds the endpoint URI and each command body, and also yields a masked copy of a body,
        /// which is the form written to the log.
        /// </summary>
        private readonly IBuffaloPostDataBuilder buffaloPostDataBuilder;
        /// <summary>
        /// The bool-returning methods that catch exceptions rely on this parser throwing
        /// NasProtocolException or NasException when a reply reports failure.
        /// </summary>
        private readonly IBuffaloResponseParser buffaloResponseParser;

        public BuffaloNasApi(IBasicAuthenticationWebTaskClient webTaskClient,
            IBuffaloPostDataBuilder buffaloPostDataBuilder, IBuffaloResponseParser buffaloResponseParser)
        {
            this.webTaskClient = webTaskClient;
            this.buffaloPostDataBuilder = buffaloPostDataBuilder;
            this.buffaloResponseParser = buffaloResponseParser;
        }

        /// <summary>
        /// Probes with the fixed credentials rather than real ones, so a Buffalo device is
        /// recognised by the shape of its refusal or reply. Timeouts are rethrown while other
        /// WebExceptions mean false, so an unreachable host surfaces as an exception instead of
        /// "not a Buffalo".
        /// </summary>
        public async Task<bool> VerifyAsync(string host, CancellationToken ct)
        {
            // Only null is rejected here; an empty host still reaches the URI builder.
            Parameter.RequiresNotNull(host, () => host);

            Log.Info("Verifying if the host: {0}:{1} is a Buffalo", host, DefaultApiPort);

            var uri = buffaloPostDataBuilder.BuildApiUri(host, DefaultApiPort);
            var postdata = buffaloPostDataBuilder.BuildVerifyNasPostData();

            string response;
            try
            {
                response =
                    await
                        webTaskClient.PostStringAsync(uri, postdata, new NetworkCredential("dummy", "dummy"), ContentTypeJson,
                            ct);
            }
            catch (WebException ex)
            {
                // It's ok if this failed, as this is not Buffalo
                // Will never happen unless dummy credentials exists on the NAS
                if (ex.Message.Contains("Timeout"))
                {
                    // Timeout detection depends on the exception message text containing
                    // "Timeout"; a timeout reported with other wording falls through to return
                    // false.
                    Log.Debug("Timeout when communicating with NAS: {0}", ex);
                    throw;
                }

                Log.Debug("Not a Buffalo one click NAS.", ex);
                return false;
            }

            // Should get a proper NAS reply here, if not return false
            var verified = buffaloResponseParser.ParseVerifyNasResponse(response);
            // A reply that arrives but does not parse as a verify answer yields false without an
            // exception; only success is logged at Info.
            if (verified)
            {
                Log.Info("Verified successfully {0}:{1} is a Buffalo", host, DefaultApiPort);
            }

            return verified;
        }

        /// <summary>
        /// Makes no network call: wraps the host, port 80 and the credentials into a token. Every
        /// other device method casts Token back to NetworkCredential, so a token whose Token is
        /// anything else makes them throw InvalidCastException.
        /// </summary>
        public Task<NasDeviceToken> GetNasDeviceTokenAsync(string host, NetworkCredential credentials, CancellationToken ct)
        {
            // Stricter than VerifyAsync: a whitespace-only host is rejected too.
            Parameter.RequiresNotNullOrWhiteSpace(host, () => host);
            Parameter.RequiresNotNull(credentials, () => credentials);

            Log.Info("Got nas device token for host: {0}", host);

            var nasDeviceToken = new NasDeviceToken(host, DefaultApiPort, credentials);

            return TaskBuilder.FromResult(nasDeviceToken);
        }


        public async Task<ShareInfo> GetShareInfoAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);
            Parameter.RequiresNotNull(shareName, () => shareName);

            Log.Info("Getting ShareInfo for share:{0}", shareName);

            // Explicit cast; throws if the token was not built around a NetworkCredential.
            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);
            // The share name goes into the body and is passed again to the parser along with the
            // reply.
            var postdata = buffaloPostDataBuilder.BuildGetShareInfoPostData(new NasCredential(credentials.UserName, credentials.Password), shareName);

            // Only the masked copy is logged; the unmasked body is what gets posted.
            Log.Info("Sending get share info command: {0}", buffaloPostDataBuilder.HidePasswordsFromPostData(postdata));

            // The same NetworkCredential object serves as the HTTP credential alongside the
            // NasCredential copied into the body.
            var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct);

            Log.Info("Got ShareInfo response.");

            return buffaloResponseParser.ParseGetShareInfoResponse(response, shareName);
        }

        public async Task<IEnumerable<NasUser>> ListUsersAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);

            Log.Info("Listing users");

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);
            var postdata = buffaloPostDataBuilder.BuildListUsersPostData(new NasCredential(credentials.UserName, credentials.Password));

            Log.Info("Sending list users command: {0}", buffaloPostDataBuilder.HidePasswordsFromPostData(postdata));

            var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct);

            // The whole reply string is logged as received.
            Log.Info("Got list users response: {0}", response);

            return buffaloResponseParser.ParseListUsersResponse(response);
        }

        /// <summary>
        /// Validates every user before anything is sent, so one bad entry, for example a quota of 0
        /// MB, throws and no request goes out. All valid users are then sent together in a single
        /// POST.
        /// </summary>
        public async Task AddUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);
            foreach (var user in users)
            {
                Parameter.RequiresNotNullOrWhiteSpace(user.UserName, () => user.UserName);
                Parameter.RequiresNotNull(user.Password, () => user.Password);
                Parameter.RequiresNotNull(user.ShareNamesWithReadWriteAccess, () => user.ShareNamesWithReadWriteAccess);
                // Quota must be at least 1 MB; zero or negative values throw.
                Parameter.Requires(user.QuotaSizeMB > 0, () => user.QuotaSizeMB);

                Log.Info("Adding user with username: {0} and quota: {1}", user.UserName, user.QuotaSizeMB);

            }
            // Checked after validation; an empty sequence returns without contacting the device.
            // The sequence is enumerated again here and once more by the builder.
            if (!users.Any())
            {
                return;
            }

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);
            var postdata = buffaloPostDataBuilder.BuildAddUsersPostData(new NasCredential(credentials.UserName, credentials.Password), users);

            Log.Info("Sending add users command: {0}", buffaloPostDataBuilder.HidePasswordsFromPostData(postdata));

            // Uses the 60-second time span.
            var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct, AddUserModifyUserTimeSpan);

            Log.Info("Got add users response: {0}", response);

            // The parse result is discarded; failure is signalled only by the parser throwing.
            buffaloResponseParser.ParseAddUsersResponse(response);
        }

        /// <summary>
        /// Same validation, empty-list shortcut and 60-second time span as AddUsersAsync, but with
        /// a modify body. The reply is checked with ParseAddUsersResponse, so modify replies are
        /// judged the same way as add replies.
        /// </summary>
        public async Task ModifyUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);
            foreach (var user in users)
            {
                Parameter.RequiresNotNullOrWhiteSpace(user.UserName, () => user.UserName);
                Parameter.RequiresNotNull(user.Password, () => user.Password);
                Parameter.RequiresNotNull(user.ShareNamesWithReadWriteAccess, () => user.ShareNamesWithReadWriteAccess);
                Parameter.Requires(user.QuotaSizeMB > 0, () => user.QuotaSizeMB);

                Log.Info("Modifying user with username: {0} and quota: {1}", user.UserName, user.QuotaSizeMB);
            }
            if (!users.Any())
            {
                return;
            }

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);
            var postdata = buffaloPostDataBuilder.BuildModifyUsersPostData(new NasCredential(credentials.UserName, credentials.Password), users);

            Log.Info("Sending modify users command: {0}", buffaloPostDataBuilder.HidePasswordsFromPostData(postdata));

            var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct, AddUserModifyUserTimeSpan);

            Log.Info("Got modify users response: {0}", response);

            buffaloResponseParser.ParseAddUsersResponse(response);
        }

        /// <summary>
        /// Unlike add and modify, there is no empty-list shortcut: an empty userNames still builds
        /// and posts a delete request.
        /// </summary>
        public async Task DeleteUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<string> userNames, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);
            Parameter.RequiresNotNull(userNames, () => userNames);

            Log.Info("Deleting users!", string.Join(",", userNames.ToArray()));

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);
            var postdata = buffaloPostDataBuilder.BuildDeleteUsersPostData(new NasCredential(credentials.UserName, credentials.Password), userNames);

            Log.Info("Sending delete users command: {0}", buffaloPostDataBuilder.HidePasswordsFromPostData(postdata));

            // Uses the 60-second delete time span.
            var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct, DeleteUsersTimeSpan);

            Log.Info("Got delete users response: {0}", response);

            buffaloResponseParser.ParseDeleteUsersResponse(response);
        }

        /// <summary>
        /// Returns false only when the parser throws NasProtocolException. Errors from
        /// PostStringAsync occur outside the try and propagate to the caller.
        /// </summary>
        public async Task<bool> DeleteDirectoryAsync(NasDeviceToken nasDeviceToken, string shareName, string directoryPath, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);
            Parameter.RequiresNotNullOrWhiteSpace(shareName, () => shareName);
            // Both share and path must have visible characters; an empty path throws before any
            // request.
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath, () => directoryPath);

            Log.Info("Deleting directory! Share: {0}, Directory: directoryPath, {1}", shareName, directoryPath);

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);

            var nasCredential = new NasCredential(credentials.UserName, credentials.Password);
            var postdata = buffaloPostDataBuilder.BuildDeleteDirectoryPostData(nasCredential, shareName, directoryPath);

            // No custom time span is passed here.
            var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct);

            Log.Info("Got delete directory response: {0}", response);

            try
            {
                buffaloResponseParser.ParseDeleteDirectoryResponse(response);
                return true;
            }
            catch (NasProtocolException ex)
            {
                Log.Warn("Could not delete directory: ", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true or throws; there is no path that yields false.
        /// </summary>
        public async Task<bool> ChangePasswordAsync(NasDeviceToken nasDeviceToken, string userName, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);
            Parameter.RequiresNotNull(userName, () => userName);
            // Null is rejected, but an empty password string is accepted and sent.
            Parameter.RequiresNotNull(password, () => password);

            Log.Info("Changing password.", userName);

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);
            var postdata = buffaloPostDataBuilder.BuildChangePasswordPostData(new NasCredential(credentials.UserName, credentials.Password), userName, password);

            Log.Info("Sending change password command: {0}", buffaloPostDataBuilder.HidePasswordsFromPostData(postdata));

            // Uses the 40-second time span.
            var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct, ChangePasswordTimeSpan);

            Log.Info("Got change password response: {0}", response);

            // The parse result is not used; only an exception from the parser stops the true
            // below.
            buffaloResponseParser.ParseChangePasswordResponse(response);

            return true;
        }

        /// <summary>
        /// Same request pattern as ListUsersAsync, with no custom time span and the reply passed
        /// straight to the volumes parser.
        /// </summary>
        public async Task<IEnumerable<VolumeInfo>> ListVolumesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);

            Log.Info("Listing volumes");

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);
            var postdata = buffaloPostDataBuilder.BuildListVolumesPostData(new NasCredential(credentials.UserName, credentials.Password));

            Log.Info("Sending list volumes command: {0}", buffaloPostDataBuilder.HidePasswordsFromPostData(postdata));

            var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct);

            Log.Info("Got list volumes response: {0}", response);

            return buffaloResponseParser.ParseListVolumesResponse(response);
        }

        /// <summary>
        /// Answers true without contacting the device; the token and cancellation token are not
        /// read.
        /// </summary>
        public Task<bool> IsQuotaEnabledAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            // we can not turn off quota in the Buffalo AFAIK
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sends nothing and ignores defaultSizeMB; it only logs and reports success.
        /// </summary>
        public Task<bool> EnableQuotaAsync(NasDeviceToken nasDeviceToken, int defaultSizeMB, CancellationToken ct)
        {
            // we can't turn off quota, but we can enable recyclebin for a specific share
            Log.Info("Enable recycle bin ");

            return Task.FromResult(true);
        }

        /// <summary>
        /// The whole post sits inside the try, so both transport failures (WebException) and parser
        /// failures (NasException) turn into false. shareName is not checked here and goes straight
        /// to the builder.
        /// </summary>
        public async Task<bool> DisableRecycleBinAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken, () => nasDeviceToken);

            Log.Info("Disable recycle bin ");

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            var uri = buffaloPostDataBuilder.BuildApiUri(nasDeviceToken.Host, nasDeviceToken.ApiPort);
            var postdata = buffaloPostDataBuilder.BuildDisableRecycleBinPostData(new NasCredential(credentials.UserName, credentials.Password), shareName);

            Log.Info("Sending disable recycle bin command: {0}", buffaloPostDataBuilder.HidePasswordsFromPostData(postdata));

            try
            {
                // Cancellation and exceptions other than the two caught types still propagate.
                var response = await webTaskClient.PostStringAsync(uri, postdata, credentials, ContentTypeJson, ct);

                Log.Info("Got disable recycle bin volumes response: {0}", response);

                buffaloResponseParser.ParseDisableRecycleBinResponse(response);
                return true;
            }
            catch (WebException)
            {
                // throws if not implemented :(
                return false;
            }
            catch (NasException)
            {
                // no services? has probably been removed anyway
                return false;
            }
        }

        /// <summary>
        /// Reports success without sending anything to the device.
        /// </summary>
        public Task<bool> DisableServicesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            // cannot disable services as the UI does not support retrieving the needed data.

            return TaskBuilder.FromResult(true);
        }
    }
}
