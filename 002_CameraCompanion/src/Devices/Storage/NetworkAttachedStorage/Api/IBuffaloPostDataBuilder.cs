/*
 * Requests to a Buffalo NAS's web interface and the reading of its answers are split in two: the
 * builder gives the API's URI for an address and port and a JSON post body for each request, and
 * the parser reads the matching answer.
 */
using System;
using System.Collections.Generic;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    /// <summary>
    /// The JSON requests of a Buffalo NAS's web interface.
    /// </summary>
    public interface IBuffaloPostDataBuilder
    {
        Uri BuildApiUri(string address, int port);

        /// <summary>
        /// The one request here built without an administrator credential.
        /// </summary>
        string BuildVerifyNasPostData();

        string BuildListUsersPostData(NasCredential adminCredential);

        string BuildListVolumesPostData(NasCredential adminCredential);

        string BuildGetShareInfoPostData(NasCredential adminCredential, string shareName);

        /// <summary>
        /// Add and modify take the same new-user shape: name, password, quota and shares.
        /// </summary>
        string BuildAddUsersPostData(NasCredential adminCredential, IEnumerable<NewNasUser> users);

        string BuildModifyUsersPostData(NasCredential adminCredential, IEnumerable<NewNasUser> users);

        string BuildChangePasswordPostData(NasCredential adminCredential, string userName, string password);

        string BuildDisableRecycleBinPostData(NasCredential adminCredential, string shareName);

        string BuildDeleteUsersPostData(NasCredential adminCredential, IEnumerable<string> usersToDelete);

        string BuildDeleteDirectoryPostData(NasCredential adminCredential, string shareName, string directoryPath);

        /// <summary>
        /// Takes post data built by the methods above and returns it with the passwords hidden.
        /// </summary>
        string HidePasswordsFromPostData(string postData);
    }

    /// <summary>
    /// Reads the JSON answers of a Buffalo NAS's web interface.
    /// </summary>
    public interface IBuffaloResponseParser
    {
        /// <summary>
        /// The one parse method with a result of yes or no; the others that return nothing give no
        /// value back.
        /// </summary>
        bool ParseVerifyNasResponse(string response);

        IEnumerable<NasUser> ParseListUsersResponse(string response);

        void ParseAddUsersResponse(string response);

        ShareInfo ParseGetShareInfoResponse(string response, string shareName);

        IEnumerable<VolumeInfo> ParseListVolumesResponse(string response);

        void ParseDeleteUsersResponse(string response);

        void ParseDeleteDirectoryResponse(string response);

        void ParseChangePasswordResponse(string response);

        void ParseDisableRecycleBinResponse(string response);
    }
}
