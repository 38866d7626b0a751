/*
 * Builds the endpoint URI and the JSON request bodies for administrative calls to a NAS HTTP API.
 * Each Build method checks the admin credential and its own arguments, puts the method parameters
 * into a list of JsonParamItem, and passes the credential, method name and parameters to
 * JsonUtilities.BuildJsonMethodPostData. HidePasswordsFromPostData works on a finished body so
 * that it can be logged without password values. The class holds no state, so its methods can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    /// <summary>
    /// Class for creating json http post data for a Buffalo TeraStation.
    /// </summary>
    internal class BuffaloPostDataBuilder : IBuffaloPostDataBuilder
    {
        public Uri BuildApiUri(string address, int port)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);
            return new Uri(string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}/nasapi", address, port));
        }

        public string BuildVerifyNasPostData()
        {
            const string method = "acc.dummy";

            // This request uses a fixed placeholder credential rather than the caller's, so
            // logging the body below reveals no real credentials.
            var postData = JsonUtilities.BuildJsonMethodPostData(new NasCredential("dummy", "dummy"), method);
            Log.Info("Buffalo postdata: {0}", postData);

            return postData;
        }

        public string BuildListUsersPostData(NasCredential adminCredential)
        {
            // Only the credential's two properties are checked; a null adminCredential throws
            // NullReferenceException on this property access instead.
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);

            // This request sends the credential and method name with no method parameters.
            return JsonUtilities.BuildJsonMethodPostData(adminCredential, method: @"acc.ListUsers");
        }

        public string BuildListVolumesPostData(NasCredential adminCredential)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, method: "acc.ListVolumes");
        }

        public string BuildGetShareInfoPostData(NasCredential adminCredential, string shareName)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNullOrWhiteSpace(shareName);

            var methodParams = new List<JsonParamItem>
            {
                new JsonParamItem(@"share_name", shareName)
            };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, method: "acc.GetShareInfo", methodParams: methodParams);
        }



        public string BuildAddUsersPostData(NasCredential adminCredential, IEnumerable<NewNasUser> users)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNull(users);

            // ToList runs the query once, turning each user into a nested parameter item; an empty
            // sequence yields an empty user_list.
            IEnumerable<JsonParamItem> newUserItems =
                (from u in users select new JsonParamItem(JsonUtilities.CreateUserAddParams(u))).ToList();

            var addUserItems = new List<JsonParamItem>
            {
                new JsonParamItem(@"user_list", newUserItems)
            };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.AddUser", addUserItems);
        }

        /// <summary>
        /// Returns json post data for nas device to modify users.
        /// </summary>
        /// <param name="users">List of users to be posted</param>
        /// <returns>Json post data</returns>
        public string BuildModifyUsersPostData(NasCredential adminCredential, IEnumerable<NewNasUser> users)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNull(users);

            // This follows the same pattern as the add request but uses the modify parameter set
            // for each user.
            IEnumerable<JsonParamItem> modifyUserItems =
                (from u in users select new JsonParamItem(JsonUtilities.CreateUserModifyParams(u))).ToList();

            var modifyUserJsonParamItems = new List<JsonParamItem>
            {
                new JsonParamItem(@"user_list", modifyUserItems)
            };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.ModifyUser", modifyUserJsonParamItems);
        }

        public string BuildChangePasswordPostData(NasCredential adminCredential, string userName, string password)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNullOrWhiteSpace(userName);
            // The password must be non-null, but an empty string is allowed and handled below.
            Parameter.RequiresNotNull(password);

            var jsonParamItems = new List<JsonParamItem>
            {
                new JsonParamItem("target_username", userName),
            };

            // With an empty password, only target_username is sent to acc.ModifyUser, so no
            // password change is requested.
            if (!string.IsNullOrEmpty(password))
            {
                jsonParamItems.Add(new JsonParamItem("password", password));
            }

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, method: "acc.ModifyUser",
                methodParams: jsonParamItems);
        }

        public string BuildDisableRecycleBinPostData(NasCredential adminCredential, string shareName)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNullOrWhiteSpace(shareName);

            var jsonParamItems = new List<JsonParamItem>
            {
                new JsonParamItem("share_name", shareName),
                new JsonParamItem("recycle_bin", 0),
            };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, method: "acc.SetRecycleBinInfo",
                methodParams: jsonParamItems);
        }

        public string BuildDeleteUsersPostData(NasCredential adminCredential, IEnumerable<string> usersToDelete)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNull(usersToDelete);

            var deleteUserJsonParamItems = new List<JsonParamItem>
            {
                new JsonParamItem("user_names", usersToDelete)
            };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.DeleteUsers", deleteUserJsonParamItems);
        }

        public string BuildDeleteDirectoryPostData(NasCredential adminCredential, string shareName, string directoryPath)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNull(shareName);
            Parameter.RequiresNotNull(directoryPath);

            // With share "share" and path "\cam\clips", this gives "share/\cam\clips", then
            // "share//cam/clips", then "share/cam/clips"; a run of three slashes would still leave
            // two.
            var fullPath = shareName + "/" + directoryPath;
            fullPath = fullPath.Replace("\\", "/");
            fullPath = fullPath.Replace("//", "/");

            var deleteDirectoryJsonParamItems = new List<JsonParamItem>
            {
                new JsonParamItem("folders", new List<string> {fullPath})
            };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.DeleteFolders",
                deleteDirectoryJsonParamItems);
        }

        /// <summary>
        /// Json contains back-up username and password which we do not want to show in our logs. Thus we reset the 
        /// params with these values to an empty string.
        /// </summary>
        public string HidePasswordsFromPostData(string postData)
        {
            // Each call blanks only the first occurrence of its key, so any later password fields
            // in the same body keep their values.
            postData = ResetParamValue(postData, "admin_password");
            postData = ResetParamValue(postData, "password");
            return postData;
        }


        private static string ResetParamValue(string postData, string paramName)
        {
            // The match needs the quoted key, a colon with no space, and an opening quote, so only
            // string values are found; the leading quote stops "password" from matching inside
            // "admin_password".
            var index = postData.IndexOf("\"" + paramName + "\":\"", StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                // The offset skips the key's two quotes, the colon and the value's opening quote;
                // "password" (8 chars) found at 10 puts the value start at 22.
                index = index + paramName.Length + 4;
                var endIndex = postData.IndexOf("\"", index, StringComparison.OrdinalIgnoreCase);
                // IndexOf returns -1 when no closing quote follows, and the data is then returned
                // unchanged.
                if (endIndex > 0)
                {
                    // The text up to the opening quote is joined to the text from the closing
                    // quote, so the value becomes an empty string.
                    postData = postData.Substring(0, index) + postData.Substring(endIndex);
                }
            }

            return postData;
        }
    }
}
