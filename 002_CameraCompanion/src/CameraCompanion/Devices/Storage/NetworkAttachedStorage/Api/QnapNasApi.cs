/*
 * Wraps a QNAP NAS's HTTP API for device setup. Each call builds a request URI with
 * QnapUriBuilder, fetches the reply as a string through the injected web client, and hands it to
 * QnapResponseParser. VerifyAsync probes a host without credentials, and GetNasDeviceTokenAsync
 * logs in and returns a NasDeviceToken. That token's host, API port and string token feed every
 * later call: users, shares, directories, quotas, volumes and services. All requests go to port
 * 8080.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Common.Net;


namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    public class QnapNasApi : IQnapNasApi, INasApi
    {
        /// <summary>
        /// Port used to build the NasDeviceToken, so every call made with a token from
        /// GetNasDeviceTokenAsync targets it too.
        /// </summary>
        private const int DefaultApiPort = 8080;
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        /// <summary>
        /// Passed only to the list-users and delete-users requests; the other calls use the client
        /// overload without a timeout argument.
        /// </summary>
        private readonly TimeSpan taskClientTimeout = TimeSpan.FromSeconds(60);

        public QnapNasApi(IBasicAuthenticationWebTaskClient webTaskClient)
        {
            this.webTaskClient = webTaskClient;
        }
        
        /// <summary>
        /// Returns true only when the sid endpoint, queried with empty credentials, sends a reply
        /// that ParseGetAuthPassedResponse accepts without throwing. A timeout is rethrown, so
        /// callers can tell an unreachable host apart from a device that is not a QNAP.
        /// </summary>
        public async Task<bool> VerifyAsync(string host, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(host);
            Log.Info("Verifying if the host: {0}:{1} is a Qnap.", host, DefaultApiPort);
            var uri = QnapUriBuilder.BuildGetSidUri(host, DefaultApiPort, string.Empty, string.Empty);

            var response = string.Empty;
            try
            {
                response = await webTaskClient.GetStringAsync(uri, ct);
                QnapResponseParser.ParseGetAuthPassedResponse(response);
            }
            catch (WebException ex)
            {
                // Timeouts are recognised only by the exception message containing "Timeout"; any
                // other WebException, such as a refused connection or an HTTP error, means the
                // host is not a QNAP and gives false.
                if (ex.Message.Contains("Timeout"))
                {
                    Log.Debug("Timeout when communicating with NAS: {0}", ex);
                    throw;
                }

                Log.Debug("Not a QNAP one click Nas. {0}", ex);
                return false;
            }
            catch (NasException)
            {
                Log.Debug("Not a QNAP one click Nas. Nas response: " + response);
                return false;
            }

            Log.Info("Verified successfully {0}:{1} is a Qnap", host, DefaultApiPort);
            return true;
        }

        /// <summary>
        /// The user name and password go into the sid URI, and the parsed sid becomes the token.
        /// Web and parse failures are not caught here, so they reach the caller.
        /// </summary>
        public async Task<NasDeviceToken> GetNasDeviceTokenAsync(string host, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(host);
            Parameter.RequiresNotNull(credentials);

            Log.Info("Getting NasDeviceToken for {0}:{1}", host, DefaultApiPort);
            var uri = QnapUriBuilder.BuildGetSidUri(host, DefaultApiPort, credentials.UserName, credentials.Password);
            var response = await webTaskClient.GetStringAsync(uri, ct);
            var token = QnapResponseParser.ParseGetSidResponse(response);
            Log.Info("Got NasDeviceToken successfully.");
            return new NasDeviceToken(host, DefaultApiPort, token);
        }

        public async Task<ShareInfo> GetShareInfoAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);
            Parameter.RequiresNotNull(shareName);
            
            Log.Info("Getting ShareInfo for share:{0}", shareName);
            // NasDeviceToken.Token is cast to string, so a token whose value is not a string
            // throws InvalidCastException before any request is sent. The same cast appears in
            // each token-based call below.
            var token = (string) nasDeviceToken.Token;
            var uri = QnapUriBuilder.BuildGetShareInfoUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token, shareName);
            var response = await webTaskClient.GetStringAsync(uri, ct);
            Log.Info("Got ShareInfo response.");
            return QnapResponseParser.ParseGetShareInfoResponse(response);
        }

        public async Task<IEnumerable<NasUser>> ListUsersAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);

            Log.Info("Listing users");
            var token = (string) nasDeviceToken.Token;
            var uri = QnapUriBuilder.BuildListUsersUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token);
            var response = await webTaskClient.GetStringAsync(uri, ct, taskClientTimeout);
            Log.Info("Got list users response.");
            return QnapResponseParser.ParseListUsersResponse(response);
        }

        /// <summary>
        /// Users are added one by one, each with its own request. A user is validated only when the
        /// loop reaches it, so an invalid or failing user stops the loop with the earlier users
        /// already added on the NAS.
        /// </summary>
        public async Task AddUsersAsync(
            NasDeviceToken nasDeviceToken, 
            IEnumerable<NewNasUser> users, 
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);

            foreach (var user in users)
            {
                Parameter.RequiresNotNullOrWhiteSpace(user.UserName);
                Parameter.RequiresNotNull(user.Password);
                Parameter.RequiresNotNull(user.ShareNamesWithReadWriteAccess);
                // Each user must have a quota of at least 1 MB, checked here before the request is
                // built.
                Parameter.Requires(user.QuotaSizeMB > 0);

                Log.Info("Adding user with username: {0} and quota: {1}", user.UserName, user.QuotaSizeMB);
                var token = (string) nasDeviceToken.Token;
                var uri = QnapUriBuilder.BuildAddUserUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token, user);
                var response = await webTaskClient.GetStringAsync(uri, ct);
                Log.Info("Got add user response for username: {0}", user.UserName);
                QnapResponseParser.ParseAddUsersResponse(response);
            }
        }

        /// <summary>
        /// Sends exactly the same add-user requests as AddUsersAsync; no separate modify request is
        /// made.
        /// </summary>
        public async Task ModifyUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct)
        {
            await AddUsersAsync(nasDeviceToken, users, ct);
        }

        public async Task DeleteUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<string> userNames, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);
            Parameter.RequiresNotNull(userNames);

            Log.Info("Deleting users");
            var token = (string) nasDeviceToken.Token;
            // All names are passed to a single URI, so the whole batch is deleted with one
            // request. ToList enumerates the sequence once before the URI is built.
            var uri = QnapUriBuilder.BuildDeleteUsersUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token, userNames.ToList());
            var response = await webTaskClient.GetStringAsync(uri, ct, taskClientTimeout);
            Log.Info("Got delete users response: {0}", response);
            QnapResponseParser.ParseDeleteUsersResponse(response);
        }

        public async Task<bool> DeleteDirectoryAsync(NasDeviceToken nasDeviceToken, string shareName, string directoryPath, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);
            Parameter.RequiresNotNull(shareName);
            Parameter.RequiresNotNull(directoryPath);

            Log.Info("Deleting directory");
            var token = (string) nasDeviceToken.Token;
            // A share or path that cannot form a valid URI is reported as false instead of an
            // exception. Web and parse failures after the URI is built still propagate.
            Uri uri;
            try
            {
                uri = QnapUriBuilder.BuildDeleteDirectoryUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token, shareName, directoryPath);
            }
            catch (UriFormatException ex)
            {
                Log.Warn("The uri for deleting a directory on the Qnap NAS is broken.", ex);
                return false;
            }
           
            var response = await webTaskClient.GetStringAsync(uri, ct);
            Log.Info("Got delete directory response: {0}", response);
            return QnapResponseParser.ParseDeleteDirectoryResponse(response);
        }

        public async Task<bool> ChangePasswordAsync(NasDeviceToken nasDeviceToken, string userName, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);
            Parameter.RequiresNotNull(userName);
            Parameter.RequiresNotNull(password);

            Log.Info("Changing password");
            var token = (string) nasDeviceToken.Token;
            var uri = QnapUriBuilder.BuildChangePasswordUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token, userName, password);
            var response = await webTaskClient.GetStringAsync(uri, ct);
            Log.Info("Got change password response");
            return QnapResponseParser.ParseChangePasswordResponse(response);
        }

        /// <summary>
        /// Combines two requests: free space per volume comes from the quota/volume endpoint, and
        /// total size comes from the additional-volume endpoint. The results are joined on
        /// VolumeId, and free sizes are then normalised to MB when they look like GB.
        /// </summary>
        public async Task<IEnumerable<VolumeInfo>> ListVolumesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);

            var token = (string) nasDeviceToken.Token;
            Log.Info("Listing volumes");
            var uri = QnapUriBuilder.BuildQuotaAndVolumeInformationUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token);
            var response = await webTaskClient.GetStringAsync(uri, ct);
            Log.Info("Got list volumeinfo response.");
            var volumeInfo = QnapResponseParser.ParseListVolumesResponse(response);

            Log.Info("Listing additional volume info");
            uri = QnapUriBuilder.BuildAdditionalVolumeInformationUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token);
            response = await webTaskClient.GetStringAsync(uri, ct);
            Log.Info("Got list additional volume info response.");
            var additionalVolumeInfo = QnapResponseParser.ParseAdditionalVolumeInformationResponse(response);
            var mergedVolumeInfo = GetMergedVolumeInfo(volumeInfo, additionalVolumeInfo);

            // The unit check covers all volumes together: if any one volume looks GB-based, every
            // volume's free size is multiplied by 1024.
            if (IsFreeSizeReportedInGb(mergedVolumeInfo))
            {
                mergedVolumeInfo = UpdateFreeSizeReportedFromGbToMb(mergedVolumeInfo);
            }

            return mergedVolumeInfo;
        }

        /// <summary>
        /// Reads the same endpoint that ListVolumesAsync queries first, but parses only the quota
        /// flag.
        /// </summary>
        public async Task<bool> IsQuotaEnabledAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);

            Log.Info("Get if quota is enabled.");
            var token = (string) nasDeviceToken.Token;
            var uri = QnapUriBuilder.BuildQuotaAndVolumeInformationUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token);
            var response = await webTaskClient.GetStringAsync(uri, ct);
            Log.Info("Got if quota is enabled response");
            return QnapResponseParser.ParseIsQuotaEnabledResponse(response);
        }

        public async Task<bool> EnableQuotaAsync(NasDeviceToken nasDeviceToken, int defaultSizeMB, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);
            // A default quota of 0 or less is refused before any request is sent.
            Parameter.Requires(defaultSizeMB > 0);

            Log.Info("Enable quota with defaultsize: {0}.", defaultSizeMB);
            var token = (string) nasDeviceToken.Token;
            var uri = QnapUriBuilder.BuildEnableQuotaUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token, defaultSizeMB);
            var response = await webTaskClient.GetStringAsync(uri, ct);
            Log.Info("Got enable quota response");
            return QnapResponseParser.ParseEnableQuotaResponse(response);
        }

        public async Task<bool> DisableRecycleBinAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);
            
            Log.Info("Disabling recycle bin.");
            var token = (string) nasDeviceToken.Token;
            var uri = QnapUriBuilder.BuildDisableRecycleBinUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token);
            // Only a WebException is turned into false; a NasException from parsing still
            // propagates.
            try
            {
                var response = await webTaskClient.GetStringAsync(uri, ct);
                return QnapResponseParser.ParseDisableRecycleBinResponse(response);
            }
            catch (WebException ex)
            {
                Log.Warn("Failed to disable recycle bin. {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Disabling services currently means disabling the media library only.
        /// </summary>
        public async Task<bool> DisableServicesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            return await DisableMediaLibraryAsync(nasDeviceToken, ct);
        }
        
        /// <summary>
        /// Acts as an inner join on VolumeId: a volume missing from either list is dropped, and
        /// duplicate ids produce one entry per matching pair. For example, free {1:500, 2:300} and
        /// totals {1:2000, 3:100} give just {1, free 500, total 2000}.
        /// </summary>
        private static IEnumerable<VolumeInfo> GetMergedVolumeInfo(IEnumerable<VolumeInfo> volumeInfoList, IEnumerable<VolumeInfo> additionalVolumeInfoList)
        {
            return volumeInfoList.SelectMany(
                volumeInfo => additionalVolumeInfoList,
                (volumeInfo, additionalVolumeInfo) => new {volumeInfo, additionalVolumeInfo})
                .Where(a => a.volumeInfo.VolumeId == a.additionalVolumeInfo.VolumeId)
                .Select(a => new VolumeInfo(
                        a.volumeInfo.VolumeId,
                        a.volumeInfo.FreeSizeMB,
                        a.additionalVolumeInfo.TotalSizeMB))
                .ToList();
        }

        /// <summary>
        /// Treats free space smaller than total/1024 as a sign that it was reported in GB. For
        /// example, a total of 2,000,000 and a free value of 900: 2,000,000/1024 is about 1953, and
        /// 900 is below that, so the result is true.
        /// </summary>
        private static bool IsFreeSizeReportedInGb(IEnumerable<VolumeInfo> volumes)
        {
            return volumes.Any(volume => volume.FreeSizeMB < volume.TotalSizeMB/1024);
        }

        private static IEnumerable<VolumeInfo> UpdateFreeSizeReportedFromGbToMb(IEnumerable<VolumeInfo> volumes)
        {
            // Builds new VolumeInfo objects rather than changing the old ones, keeping id and
            // total. A free value of 900 becomes 921,600 MB.
            return volumes.Select(volume => new VolumeInfo(volume.VolumeId, volume.FreeSizeMB*1024, volume.TotalSizeMB)).ToList();
        }

        private async Task<bool> DisableMediaLibraryAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);

            Log.Info("Disabling media library.");
            var token = (string) nasDeviceToken.Token;
            // The parser's result is discarded, so success is true unless the web call throws a
            // WebException. A parser exception is not caught here and propagates.
            var uri = QnapUriBuilder.BuildDisableMediaLibraryUri(nasDeviceToken.Host, nasDeviceToken.ApiPort, token);
            try
            {
                var response = await webTaskClient.GetStringAsync(uri, ct);
                QnapResponseParser.ParseDisableMediaLibraryResponse(response);
                return true;
            }
            catch (WebException ex)
            {
                Log.Warn("Failed to disable media library. {0}", ex);
                return false;
            }
        }
    }
}
