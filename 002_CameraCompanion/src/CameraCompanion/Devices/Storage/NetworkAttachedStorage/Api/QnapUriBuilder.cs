/*
 * Builds the plain-HTTP QNAP CGI request URIs for login, user, share, quota, volume, recycle bin,
 * media library and file deletion operations. Each builder formats a base URL template ending in
 * '?' with the host and port. It then appends query parameters one at a time through
 * AddStringParam, whose nested calls apply innermost first. Every builder except BuildGetSidUri
 * takes a sid and adds it as the sid parameter. Passwords are Base64-encoded by
 * QnapPasswordEncoder before being escaped.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Telvonex.Core.Contracts;

    using Newtonsoft.Json;

    internal static class QnapUriBuilder
    {
        /// <summary>
        /// Every template ends in '?', which AddStringParam relies on to start the query without
        /// '&amp;'; {0} is the host and {1} the port.
        /// </summary>
        private const string PrivRequestBaseUrl = "http://{0}:{1}/cgi-bin/priv/privRequest.cgi?";

        private const string GetSidBaseUrl = "http://{0}:{1}/cgi-bin/authLogin.cgi?";

        private const string AddUserBaseUrl = "http://{0}:{1}/cgi-bin/wizReq.cgi?";

        private const string PrivWizardBaseUrl = "http://{0}:{1}/cgi-bin/priv/privWizard.cgi?";

        private const string SysRequestBaseUrl = "http://{0}:{1}/cgi-bin/sys/sysRequest.cgi?";

        private const string AppRequestBaseUrl = "http://{0}:{1}/cgi-bin/application/appRequest.cgi?";

        private const string AdditionalVolumeInfoBaseUrl = "http://{0}:{1}/cgi-bin/disk/device_info.cgi?";

        private const string FileManagerBaseUrl = "http://{0}:{1}/cgi-bin/filemanager/utilRequest.cgi?";

        private const string Sid = "sid";

        private const string SubFunc = "subfunc";

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildGetSidUri(string address, int port, string adminUserName, string adminPassword)
        {
            return new Uri(
                AddStringParam(
                    AddStringParam(
                        string.Format(CultureInfo.InvariantCulture, GetSidBaseUrl, address, port),
                        "user",
                        adminUserName), 
                    "pwd",
                    QnapPasswordEncoder.EncodePassword(adminPassword)));
        }

        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildListUsersUri(string address, int port, string sid)
        {
            // Parameters appear innermost first: subfunc=user, sid, getdata=1, lower=0,
            // upper=1000, sort=0, refresh=0, an empty filter and type=0, so the query ends with
            // "&filter=&type=0".
            return new Uri(
                AddIntParam(
                    AddStringParam(
                        AddIntParam(
                            AddIntParam(
                                AddIntParam(
                                    AddIntParam(
                                        AddIntParam(
                                            AddStringParam(
                                                AddStringParam(
                                                    string.Format(CultureInfo.InvariantCulture, PrivRequestBaseUrl, address, port),
                                                    SubFunc,
                                                    "user"), 
                                            Sid,
                                            sid), 
                                        "getdata",
                                        1), 
                                    "lower",
                                    0), 
                                "upper",
                                1000), 
                            "sort",
                            0), 
                        "refresh",
                        0), 
                    "filter",
                    ""), 
                "type",
                0));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildAddUserUri(string address, int port, string sid, NewNasUser user)
        {
            var uri = string.Format(CultureInfo.InvariantCulture, AddUserBaseUrl, address, port);

            // Materialized once so that rw_share_len and the numbered rw_share parameters come
            // from the same snapshot of the share names.
            var shareList = user.ShareNamesWithReadWriteAccess.ToList();

            uri = AddStringParam(uri, "wiz_func", "user_create");
            uri = AddStringParam(uri, "action", "add_user");
            uri = AddStringParam(uri, Sid, sid);
            uri = AddStringParam(uri, "a_username", user.UserName);
            // The password is sent Base64-encoded and then URI-escaped by AddStringParam.
            uri = AddStringParam(uri, "a_passwd", QnapPasswordEncoder.EncodePassword(user.Password));
            uri = AddStringParam(uri, "a_description", NewNasUser.Description);
            uri = AddIntParam(uri, "create_priv", 0);
            uri = AddIntParam(uri, "custom_quotasize", user.QuotaSizeMB);
            uri = AddIntParam(uri, "oplocks", 0);
            // Quota is switched on with a custom size taken from QuotaSizeMB.
            uri = AddIntParam(uri, "quota_en", 1);
            uri = AddStringParam(uri, "quota_type", "custom");
            uri = AddIntParam(uri, "rw_share_len", shareList.Count);
            
            // Shares are numbered from zero: shares A and B give
            // rw_share_len=2&rw_share0=A&rw_share1=B, and an empty list gives rw_share_len=0 and
            // no entries.
            for (var i = 0; i < shareList.Count; i++)
            {
                uri = AddStringParam(uri, "rw_share" + i.ToString(CultureInfo.InvariantCulture), shareList[i]);
            }

            return new Uri(uri);
        }

        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildGetShareInfoUri(string address, int port, string sid, string shareName)
        {
            return new Uri(
                AddStringParam(
                    AddStringParam(
                        AddStringParam(string.Format(CultureInfo.InvariantCulture, PrivWizardBaseUrl, address, port), "wiz_func", "share_property"),
                        Sid,
                        sid), 
                    "sharename", 
                    shareName));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildQuotaAndVolumeInformationUri(string address, int port, string sid)
        {
            // Uses the usr_quota subfunction with init=1; BuildEnableQuotaUri uses the same
            // subfunction with apply=1 instead.
            return new Uri(
                AddIntParam(
                    AddStringParam(
                        AddStringParam(string.Format(CultureInfo.InvariantCulture, PrivRequestBaseUrl, address, port), SubFunc, "usr_quota"),
                        Sid,
                        sid),
                    "init",
                    1));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildAdditionalVolumeInformationUri(string address, int port, string sid)
        {
            return new Uri(
                AddStringParam(
                    AddStringParam(
                        string.Format(CultureInfo.InvariantCulture, AdditionalVolumeInfoBaseUrl, address, port),
                        "todo",
                        "get_all"),
                    Sid,
                    sid));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildEnableQuotaUri(string address, int port, string sid, int defaultSizeMB)
        {
            // quota_size is sent as the plain number passed in, with no unit conversion, together
            // with apply=1 and quota_enable=1.
            return new Uri(
                AddIntParam(
                    AddIntParam(
                        AddIntParam(
                            AddStringParam(
                                AddStringParam(string.Format(CultureInfo.InvariantCulture, PrivRequestBaseUrl, address, port), SubFunc, "usr_quota"),
                                Sid,
                                sid),
                            "apply",
                            1),
                        "quota_enable",
                        1),
                    "quota_size",
                    defaultSizeMB));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildDeleteUsersUri(string address, int port, string sid, IList<string> userNames)
        {
            var uri = string.Format(CultureInfo.InvariantCulture, PrivRequestBaseUrl, address, port);

            uri = AddStringParam(uri, SubFunc, "user"); // user managment
            uri = AddStringParam(uri, Sid, sid); // session
            uri = AddIntParam(uri, "apply", 1); // Action = delete
            uri = AddIntParam(uri, "del_cnt", userNames.Count); // delete count
            uri = AddStringParam(uri, "delete_userhome", "false"); // keep home directory

            // user_list is repeated once per name rather than indexed, and del_cnt comes from the
            // same list, so the two always agree. An empty list sends del_cnt=0 and no user_list.
            foreach (var userName in userNames)
            {
                uri = AddStringParam(uri, "user_list", userName);
            }

            return new Uri(uri);
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildChangePasswordUri(string address, int port, string sid, string userName, string password)
        {
            // The old password is sent empty together with need_check=no; only the new password is
            // encoded.
            return new Uri(
                AddStringParam(
                    AddStringParam(
                        AddStringParam(
                            AddStringParam(
                                AddStringParam(
                                    AddStringParam(
                                        AddStringParam(
                                            string.Format(CultureInfo.InvariantCulture, PrivWizardBaseUrl, address, port),
                                            "wiz_func",
                                            "user_password_edit"),
                                        Sid,
                                        sid),
                                    "action",
                                    "user_password_edit"),
                                "username",
                                userName),
                            "password",
                            QnapPasswordEncoder.EncodePassword(password)),
                        "old_password",
                        string.Empty),
                    "need_check",
                    "no"));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildDisableRecycleBinUri(string address, int port, string sid)
        {
            // recycle_enable is the string "0", which gives the same query text AddIntParam would,
            // and the sid goes last here.
            return new Uri(
                AddStringParam(
                    AddStringParam(
                        AddStringParam(
                            AddStringParam(string.Format(CultureInfo.InvariantCulture, SysRequestBaseUrl, address, port), SubFunc, "net_recyclebin"),
                            "apply",
                            "set_recycle"),
                        "recycle_enable",
                        "0"),
                    Sid,
                    sid));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildDisableMediaLibraryUri(string address, int port, string sid)
        {
            return new Uri(
                AddStringParam(
                    AddStringParam(
                        AddStringParam(
                            AddStringParam(string.Format(CultureInfo.InvariantCulture, AppRequestBaseUrl, address, port), SubFunc, "medialib"), 
                            "apply",
                            "1"),
                        "chk_ml",
                        "0"),
                    Sid,
                    sid));
        }

        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This is a bug in RyuJIT with constructors spanning several lines.")]
        public static Uri BuildDeleteDirectoryUri(string address, int port, string sid, string shareName, string directoryPath)
        {
            // Builds "/share/dir". For example, shareName "Cam" and directoryPath "rec/day1" give
            // "/Cam/rec/day1", and "/rec/day1" gives the same because no extra slash is inserted.
            var fullPath = "/" + shareName;

            if (!directoryPath.StartsWith("/", StringComparison.Ordinal))
            {
                fullPath += "/";
            }

            fullPath += directoryPath;

            // The last segment becomes file_name and the rest becomes path, so "/Cam/rec/day1"
            // sends path /Cam/rec and file_name day1. A trailing slash leaves file_name empty.
            var file = Path.GetFileName(fullPath);
            // GetDirectoryName returns null for a root such as "/" and may return backslash
            // separators (as on Windows), which are turned back into '/'.
            var path = Path.GetDirectoryName(fullPath) ?? string.Empty;
            path = path.Replace("\\", "/");

            return new Uri(
                AddStringParam(
                    AddStringParam(
                        AddStringParam(
                            AddStringParam(
                                AddStringParam(
                                    string.Format(CultureInfo.InvariantCulture, FileManagerBaseUrl, address, port), 
                                    "func", 
                                    "delete"),
                                "file_total", 
                                "1"),
                            "path",
                            path),
                        "file_name",
                        file),
                    Sid,
                    sid));
        }

        private static string AddStringParam(string uri, string name, string value)
        {
            // A URI ending in '?' has no parameters yet, so the first one is appended without '&'.
            // The string must be non-empty for this index to exist.
            if (uri[uri.Length - 1] != '?')
            {
                uri += "&";
            }

            uri += name;
            uri += "=";

            // Only the value is escaped, so names must already be URI-safe. A null value, like an
            // empty one, becomes "name=" with nothing after it.
            uri += value != null ? Uri.EscapeDataString(value) : "";

            return uri;
        }

        private static string AddIntParam(string uri, string name, int value)
        {
            // The invariant culture keeps digits and the minus sign free of locale formatting; for
            // example, -1 becomes "-1".
            return AddStringParam(uri, name, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
