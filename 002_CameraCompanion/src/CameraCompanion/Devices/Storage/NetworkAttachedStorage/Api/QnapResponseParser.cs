/*
 * Turns QNAP CGI responses into values and domain objects. Most public Parse methods first reject
 * a null response. They then run an authentication check that parses the XML and requires an
 * authPassed value above zero, and then parse the same text again to read their data, so each
 * response is parsed at least twice. Values are looked up by element name anywhere below the root,
 * the first match wins, and CDATA content is preferred over plain text. Malformed XML, missing
 * required keys and empty JSON surface as NasProtocolException, and failed authentication as
 * NasAuthenticationException.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using Newtonsoft.Json;

    internal static class QnapResponseParser
    {
        /// <summary>
        /// Element names looked up in responses, matched case-sensitively by LINQ to XML.
        /// EnableQuotaValue and QuotaEnabledValue hold the same name.
        /// </summary>
        internal static readonly string AuthPassed = "authPassed";
        internal static readonly string AuthSid = "authSid";
        internal static readonly string Cursize = "cursize";
        internal static readonly string EnableQuotaValue = "EnableQuotaValue";
        internal static readonly string EnableRecycleBinStatus = "enable";
        internal static readonly string ErrorValue = "errorValue";
        internal static readonly string FreeSize = "freeSize";
        internal static readonly string Globalinfo = "globalinfo";
        internal static readonly string PasswordChange = "passwordChange";
        internal static readonly string Result = "Result";
        internal static readonly string Row = "row";
        internal static readonly string ShareName = "shareName";
        internal static readonly string ShareUsedMemory = "sizeRaw";
        internal static readonly string SelectedVol = "selectedVol";
        internal static readonly string Success = "success";
        internal static readonly string True = "true";
        internal static readonly string User = "user";
        internal static readonly string UserName = "username";
        internal static readonly string Volume = "volume";
        internal static readonly string VolumeNo = "volno";
        internal static readonly string VolumeInfo = "Volume_Info";
        internal static readonly string VolumeValue = "volumeValue";
        internal static readonly string QuotaSize = "QuotaSize";
        internal static readonly string QuotaUsedSize = "QuotaUsedSize";
        internal static readonly string QuotaEnabledValue = "EnableQuotaValue";

        public static string ParseGetSidResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);

            var sid = GetKeyValueAsString(GetDocumentRoot(response), AuthSid);

            // A missing authSid key has already thrown; this rejects an element that is present
            // but empty or blank.
            if (string.IsNullOrWhiteSpace(sid))
            {
                throw new NasProtocolException("Security Id has no value.");
            }

            return sid;
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static IEnumerable<NasUser> ParseListUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);

            var users = new List<NasUser>();

            var root = GetDocumentRoot(response);

            // Every user element anywhere in the tree becomes one NasUser; a response with none
            // yields an empty list, not an error.
            foreach (var element in root.Descendants(User))
            {
                // The password is not in the response, so null is passed. QuotaSize must be
                // present, though non-numeric text becomes -1; QuotaUsedSize may be absent, and
                // then the empty string fails to parse and also becomes -1.
                var user = new NasUser(
                    GetKeyValueAsString(element, UserName),
                    null,
                    GetKeyValueAsInt(element, QuotaSize, -1),
                    GetKeyValueAsInt(element, QuotaUsedSize, -1, false));

                users.Add(user);
            }

            return users;
        }

        public static void ParseAddUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            // Success is judged only by authPassed; nothing else in the response is read.
            CheckAuthentication(response);
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static ShareInfo ParseGetShareInfoResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);

            var root = GetDocumentRoot(response);

            // Both keys are required here, and the ShareInfo constructor then rejects a blank
            // share name or volume.
            return new ShareInfo(GetKeyValueAsString(root, ShareName), GetKeyValueAsString(root, SelectedVol));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static IEnumerable<VolumeInfo> ParseListVolumesResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);

            var volumes = new List<VolumeInfo>();

            var root = GetDocumentRoot(response);

            foreach (var element in root.Descendants(Volume))
            {
                // A missing freeSize throws and a non-numeric one becomes -1; the check below also
                // maps any negative number to -1, so -1 is the only marker for an unknown size.
                var freeSize = GetKeyValueAsInt(element, FreeSize, -1);

                var volume = new VolumeInfo(
                    GetKeyValueAsString(element, VolumeValue),
                    freeSize >= 0 ? freeSize : -1,
                    -1); // totalSize not available to us.

                volumes.Add(volume);
            }

            return volumes;
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static IEnumerable<VolumeInfo> ParseAdditionalVolumeInformationResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            // This response reports authentication through a Result element equal to "success"
            // rather than authPassed, hence the separate check.
            CheckVolumeApiAuthentication(response);

            var volumes = new List<VolumeInfo>();

            var root = GetDocumentRoot(response);

            // Only rows under the first Volume_Info element are read; a response without one is
            // treated as a protocol error.
            var volumeInfo = root.Descendants(VolumeInfo).FirstOrDefault();

            if (volumeInfo == null)
            {
                throw new NasProtocolException("volume info node not found");
            }

            foreach (var element in volumeInfo.Descendants(Row))
            {
                // Here the free size is unknown (-1) and cursize fills the total, the reverse of
                // ParseListVolumesResponse.
                var volume = new VolumeInfo(
                    GetKeyValueAsString(element, VolumeNo),
                    -1,
                    GetKeyValueAsInt(element, Cursize, -1));

                volumes.Add(volume);
            }

            return volumes;
        }

        public static bool ParseIsQuotaEnabledResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);

            // A missing key throws. A value of 1 or more means enabled, while 0, a negative number
            // or non-numeric text gives false.
            return GetKeyValueAsInt(GetDocumentRoot(response), QuotaEnabledValue, -1) > 0;
        }

        public static bool ParseEnableQuotaResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);

            // Same rule as ParseIsQuotaEnabledResponse, read from the same element name.
            return GetKeyValueAsInt(GetDocumentRoot(response), EnableQuotaValue, -1) > 0;
        }

        public static void ParseDeleteUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            // As with adding users, only authPassed is checked.
            CheckAuthentication(response);
        }

        public static bool ParseDisableRecycleBinResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);

            // The key is optional here: a missing or non-numeric enable value gives -1 and so
            // false, and only exactly 0 confirms the bin is off.
            return GetKeyValueAsInt(GetDocumentRoot(response), EnableRecycleBinStatus, -1, false) == 0;
        }

        public static void ParseDisableMediaLibraryResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
        }

        public static bool ParseChangePasswordResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);

            // Zero signals success here, unlike the quota checks where a positive value does; a
            // missing key throws.
            return GetKeyValueAsInt(GetDocumentRoot(response), PasswordChange, -1) == 0;
        }

        public static bool ParseGetAuthPassedResponse(string response)
        {
            // Does no null check and no authentication check of its own; CheckAuthentication
            // relies on it. A missing authPassed key throws NasProtocolException rather than
            // returning false.
            return GetKeyValueAsInt(GetDocumentRoot(response), AuthPassed, -1) > 0;
        }

        public static bool ParseDeleteDirectoryResponse(string response)
        {
            // The file manager answers in JSON, so the reply is converted to XML and reparsed to
            // reuse the shared key lookup; no authPassed check is made. For example,
            // {"success":"true"} becomes <root><success>true</success></root> and returns true. A
            // missing success key throws.
            response = ConvertFromJsonDoc(response).ToString();

            return GetKeyValueAsString(GetDocumentRoot(response), Success) == True;
        }

        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        private static XDocument ConvertFromJsonDoc(string jsonDoc)
        {
            try
            {
                // Wrapping the JSON in an element named "root" lets an object with several
                // top-level properties form a single XML document.
                var json = JsonConvert.DeserializeXNode(jsonDoc, "root");
                if (json == null)
                {
                    throw new NasProtocolException(
                        string.Format(CultureInfo.InvariantCulture, "Empty response: {0}", jsonDoc));
                }

                return json;
            }
            catch (JsonReaderException)
            {
                // Both JSON failure kinds are reported the same way, with the raw response in the
                // message.
                throw new NasProtocolException(
                    string.Format(CultureInfo.InvariantCulture, "Could not parse response.Response {0}", jsonDoc));
            }
            catch (JsonSerializationException)
            {
                throw new NasProtocolException(
                    string.Format(CultureInfo.InvariantCulture, "Could not parse response.Response {0}", jsonDoc));
            }
        }

        private static bool ParseGetAuthSucceeded(string response)
        {
            // Compared case-sensitively with the exact text "success"; a missing Result key
            // throws.
            return GetKeyValueAsString(GetDocumentRoot(response), Result) == "success";
        }

        private static string GetKeyValueAsString(
            XElement xmlNode, 
            string keyName,
            bool errorIfKeyNotExist = true)
        {
            // Searches all descendants, not just children, so a key at any depth matches and the
            // first in document order wins.
            var keyNode = xmlNode.Descendants(keyName).FirstOrDefault();

            if (keyNode == null)
            {
                // Optional keys yield an empty string, which GetKeyValueAsInt then turns into its
                // default.
                if (errorIfKeyNotExist)
                {
                    throw new NasProtocolException(
                        string.Format(CultureInfo.InvariantCulture, "Key not found in nas response: {0}", keyName));
                }

                return string.Empty;
            }
            
            // CDATA text is taken as-is when present; otherwise Value joins all text below the
            // element.
            var cdata = keyNode.DescendantNodes().OfType<XCData>().FirstOrDefault();

            return cdata != null ? cdata.Value : keyNode.Value;
        }

        private static int GetKeyValueAsInt(
            XElement xmlNode, 
            string keyName, 
            int defaultValue,
            bool errorIfKeyNotExist = true)
        {
            var value = GetKeyValueAsString(xmlNode, keyName, errorIfKeyNotExist);

            int intValue;
            
            // int.TryParse accepts an optional sign and surrounding whitespace, so " 42 " gives
            // 42, while "", "4.5" or an out-of-range number gives defaultValue.
            if (value != null && int.TryParse(value, out intValue))
            {
                return intValue;
            }

            return defaultValue;
        }

        private static void CheckAuthentication(string response)
        {
            if (!ParseGetAuthPassedResponse(response))
            {
                // The whole response is logged before throwing, so the rejected reply can be
                // inspected.
                Log.Warn("Authentication failed, response was: {0}", response);
                
                throw new NasAuthenticationException("Authentication failed.");
            }
        }

        private static void CheckVolumeApiAuthentication(string response)
        {
            if (!ParseGetAuthSucceeded(response))
            {
                // Same logging and exception as CheckAuthentication, so callers see one failure
                // type whichever check ran.
                Log.Warn("Authentication failed, response was: {0}", response);

                throw new NasAuthenticationException("Authentication failed.");
            }
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        private static XElement GetDocumentRoot(string response)
        {
            try
            {
                var root = XDocument.Parse(response).Root;

                if (root == null)
                {
                    throw new NasProtocolException("Response was invalid");
                }

                return root;
            }
            catch (XmlException ex)
            {
                // Malformed text is rethrown as NasProtocolException with the parser's message, so
                // callers deal with one exception family.
                throw new NasProtocolException(ex.Message);
            }
        }
    }
}
