using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using System.Globalization;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    /// <summary>
    /// Parser for Buffalo TeraStation http post responses.
    /// </summary>
    internal class BuffaloResponseParser : IBuffaloResponseParser
    {
        // Nas authentication errors
        private const int ErrorInvalidLogin = -110;
        /// <summary>
        /// -32601 is the JSON-RPC code for an unknown method.
        /// </summary>
        private const int ErrorFailedToLogin = -128;
        private const int ErrorMethodNotFound = -32601;

        private const string Error = @"error";
        private const string ErrorCode = @"code";
        private const string ErrorMessage = @"message";
        private const string ErrorMessageData = @"data";

        private const string Result = @"result";
        private const string UserList = @"user_list";
        private const string UserName = @"username";

        private  const string VolumeList = @"volume_list";
        private const string VolumeId = @"volume_id";
        private const string VolumeFreeSize = @"free_size";
        private const string VolumeTotalSize = @"total_size";

        private const string QuotaSize = @"quota_size";
        private const string QuotaUsedSizes = @"quota_used_size";
        private const string QuotaUsedSize = @"usage";


        /// <inherit />
        public bool ParseVerifyNasResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            // Any reply showing that a NAS answered counts as verified. MethodNotFoundException
            // derives from NasProtocolException, so its catch must stay before the general one.
            try
            {
                // Parse http response.
                GetResult(response);
            }
            catch (NasAuthenticationException)
            {
                // NAS returns error. The error message data states that ‘dummy’ can not be resolved as a user, but since we are authenticated, we receive this error.
                // Therefore the error indicates that we are a verified NAS (if authentication credentials are wrong we do not show this back-up dummy user error).
                // acc.serv could not resolve requested user(dummy) as an user.Maybe does this user do not exist anymore ? Possibly request is wrong?
                return true;
            }
            catch (MethodNotFoundException)
            {
                // The method 'acc.dummy' was not recognized by the nas -> Nas verified (we got to the point where we called the 'correct' nas.
                return true;
            }
            catch (NasProtocolException)
            {
                // Protocol error, or invalid credentials.
                return false;
            }
            return true;
        }

        public IEnumerable<NasUser> ParseListUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            // The JSON to XML conversion turns each array entry into a repeated element with the
            // array's name, so each user_list element is one user.
            var userNodes = GetResult(response).Descendants(UserList);

            IList<NasUser> users = new List<NasUser>();
            foreach (var userNode in userNodes)
            {
                var username = GetKeyValueAsString(userNode, UserName);
                var userQuota = GetKeyValueAsInt(userNode, QuotaSize, -1, false);
                // -1 means the quota is missing or unparsable. Integer division truncates: 2048
                // gives 2, and 1500 gives 1.
                var userQuotaMb = userQuota < 0 ? -1 : (int) (userQuota/1024);

                var userQuotaUsedMb = GetUserQoutaUsedSizeMb(userNode);

                // Listed users carry no password.
                users.Add(new NasUser(username, null, userQuotaMb, userQuotaUsedMb));
            }

            return users;
        }

        public void ParseAddUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            GetResult(response);
        }

        public ShareInfo ParseGetShareInfoResponse(string response, string shareName)
        {
            Parameter.RequiresNotNull(response);

            var result = GetResult(response);
            // volume_id is required here; a missing key throws NasProtocolException.
            return new ShareInfo(shareName, GetKeyValueAsString(result, VolumeId));
        }

        public IEnumerable<VolumeInfo> ParseListVolumesResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            var volumeNodes = GetResult(response).Descendants(VolumeList);

            IList<VolumeInfo> volumeInfos = new List<VolumeInfo>();
            foreach (var volumeNode in volumeNodes)
            {
                var volumeId = GetKeyValueAsString(volumeNode, VolumeId);
                var freeSize = GetKeyValueAsInt(volumeNode, VolumeFreeSize, -1);
                var totalSize = GetKeyValueAsInt(volumeNode, VolumeTotalSize, -1);

                // Size is given as Kb.
                var freeSizeMb = freeSize < 0 ? -1 : (int) (freeSize/1024);
                var totalSizeMb = totalSize < 0 ? -1 : (int) (totalSize/1024);

                volumeInfos.Add(new VolumeInfo(volumeId, freeSizeMb, totalSizeMb));
            }

            return volumeInfos;
        }

        public void ParseDeleteUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);
            GetResult(response);
        }

        public void ParseDeleteDirectoryResponse(string response)
        {
            Parameter.RequiresNotNull(response);
            GetResult(response);
        }

        public void ParseChangePasswordResponse(string response)
        {
            Parameter.RequiresNotNull(response);
            GetResult(response);
        }

        public void ParseDisableRecycleBinResponse(string response)
        {
            Parameter.RequiresNotNull(response);
            GetResult(response);
        }

        /// <summary>
        /// Returns -1 when there is no quota_used_size entry. Usage from several entries is summed,
        /// but while the running total is zero or below, the next entry replaces it. Example: 1024
        /// and 2048 give 3072 KB, which is 3 MB.
        /// </summary>
        private static int GetUserQoutaUsedSizeMb(XElement result)
        {
            var usedSizeMb = -1;

            var usedSizeNodes = result.Descendants(QuotaUsedSizes);
            if (!usedSizeNodes.Any())
            {
                return -1;
            }

            var quotaUsedSize = (long)0;
            foreach (var usedSizeNode in usedSizeNodes)
            {
                var usedSize = GetKeyValueAsInt(usedSizeNode, QuotaUsedSize, -1, false);

                if (quotaUsedSize > 0) // More than one share gives total quota by summation.
                {
                    quotaUsedSize = quotaUsedSize + usedSize;
                }
                else
                {
                    quotaUsedSize = usedSize;
                }
                usedSizeMb = quotaUsedSize < 0 ? -1 : (int)(quotaUsedSize / 1024);
            }

            return usedSizeMb;
        }

        /// <summary>
        /// Raises exception if Nas returns with error. Returns result node in xml.
        /// </summary>
        private static XElement GetResult(string response)
        {
            
           // The full response is logged here, before any check.
           Log.Info("Parsing response: {0}", response);

            // Verify response is valid json, and convert json to xml.
            XElement xmlResponse;
            try
            {
                // "root" wraps the JSON in one named element, so a top-level object with several
                // properties still forms a single XML document.
                if (JsonConvert.DeserializeXNode(response, "root") == null)
                {
                    throw new NasProtocolException(string.Format(CultureInfo.InvariantCulture, @"Empty response: {0}", response));
                }
                else
                {
                    xmlResponse = JsonConvert.DeserializeXNode(response, "root").Root; // root will always be present after conversion.
                }
            }
            catch (JsonReaderException)
            {
                // Parse failures are mapped to NasProtocolException, so callers handle a single
                // exception type.
                throw new NasProtocolException(string.Format(CultureInfo.InvariantCulture, @"Could not parse response.Response {0}", response));
            }
            catch (JsonSerializationException)
            {
                throw new NasProtocolException(string.Format(CultureInfo.InvariantCulture, @"Could not parse response.Response {0}", response));
            }
            
            if (xmlResponse == null)
            {
                throw new NasProtocolException("Root unexpectedely not found!");
            }

            // A result anywhere in the tree is treated as success and is checked before any error
            // element.
            var xmlResult = xmlResponse.Descendants(Result).FirstOrDefault();
            if (xmlResult != null)
            {
                return xmlResult;
            }

            var xmlError = xmlResponse.Descendants(Error).FirstOrDefault();
            if (xmlError == null)
            {
                throw new NasProtocolException("Neither result nor error message found!");
            }

            // With no data field the message ends in ". ", which Trim reduces to a trailing
            // period. Example: "failed" becomes "failed.".
            var errorMessage = (GetKeyValueAsString(xmlError, ErrorMessage) + ". " + 
                GetKeyValueAsString(xmlError, ErrorMessageData, false)).Trim(); // In error check we have data field
            // A missing code throws. A code that is not a number becomes 0 and ends in the general
            // exception below.
            var errorCode = (int)GetKeyValueAsInt(xmlError, ErrorCode, 0);

            // Buffalo does not return a method not found status, and check available methods.
            // Only method not found status i returned is invalid login. This is the same error we get when we try authorization using the dummy method ('acc.dummy')
            // When this happens our nas verify is successful. This method can only be called by admins.
            if (errorCode == ErrorMethodNotFound)
            {
                throw new MethodNotFoundException();
            }

            // Invalid login.
            if (errorCode == ErrorFailedToLogin || errorCode == ErrorInvalidLogin)
            {
                throw new NasAuthenticationException(errorMessage); // Raise nas authentication exception to keep track of invalid login.
            }

            throw new NasProtocolException(errorMessage); // Raise general nas exception for all other errors.
        }

        /// <summary>
        /// This type is private, so code outside this class can only catch it as
        /// NasProtocolException.
        /// </summary>
        private class MethodNotFoundException : NasProtocolException
        {
            public MethodNotFoundException(string message = null, Exception innerException = null) : base(message, innerException) { }
        }

        /// <summary>
        /// The search covers all descendants, not just direct children, and takes the first match.
        /// CDATA content is preferred over the element's plain text.
        /// </summary>
        private static string GetKeyValueAsString(XElement xmlNode, string keyName, bool errorIfKeyNotExist = true)
        {
            var keyNode = xmlNode.Descendants(keyName).FirstOrDefault();
            if (keyNode == null)
            {
                if (errorIfKeyNotExist)
                {
                    throw new NasProtocolException(
                        string.Format(CultureInfo.InvariantCulture, @"Key not found in nas response: {0}", keyName));
                }
                else
                {
                    return string.Empty;
                }
            }
            var cData = keyNode.DescendantNodes().OfType<XCData>().FirstOrDefault();
            if (cData != null)
                return cData.Value;
            return keyNode.Value;
        }

        /// <summary>
        /// The value is parsed as long despite the name. Missing keys (when tolerated) and
        /// non-integer text such as "12.5" both return defaultValue.
        /// </summary>
        private static long GetKeyValueAsInt(XElement xmlNode, string keyName, int defaultValue, bool errorIfKeyNotExist = true)
        {
            string value = GetKeyValueAsString(xmlNode, keyName, errorIfKeyNotExist);

            long retVal;
            if (value != null && long.TryParse(value, out retVal))
            {
                return retVal;
            }
            return defaultValue;
        }
    }
}
