// Stand-in for a QNAP NAS's web interface (port 8080: authLogin.cgi, priv/privRequest.cgi, priv/privWizard.cgi, wizReq.cgi,
// disk/device_info.cgi, sys/sysRequest.cgi, application/appRequest.cgi) as the program's QnapNasApi calls it, answering from the
// NAS's users and shares and the volume, quotas and sessions it keeps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// The NAS's web interface on its address, port <see cref="Port"/> (started by StandInDevice.TryStartNasWebApi). Logging in (authLogin.cgi?user=&amp;pwd=, the password
    /// in QNAP's base-64 "ezEncode") with an admin of the NAS gives a session id (sid) that every other request names;
    /// a wrong password or an unknown sid is answered &lt;authPassed&gt;0&lt;/authPassed&gt;. The volume (one, "1") has the
    /// size and free room of the NAS's parameters Volume.TotalSizeMB and Volume.FreeSizeMB. Adding a user (wizReq.cgi
    /// add_user) makes a NAS user (group viewer) with its quota and read and write access to the shares named, or changes
    /// the one of that name; quotas are kept only once enabled (usr_quota apply).
    /// </summary>
    internal static class NasWebApi
    {
        public const int Port = 8080;

        private static readonly ConditionalWeakTable<StandInDevice, NasState> States = new ConditionalWeakTable<StandInDevice, NasState>();

        public static HttpResponse Handle(StandInDevice nas, HttpRequest request)
        {
            var state = States.GetOrCreateValue(nas);
            lock (state)
            {
                if (request.Path == "/cgi-bin/authLogin.cgi")
                {
                    return Login(nas, state, request);
                }

                if (request.Path == "/cgi-bin/disk/device_info.cgi")
                {
                    return state.Sessions.Contains(request.QueryValue("sid") ?? string.Empty)
                        ? Xml(new XElement("Result", "success"), new XElement("Volume_Info", new XElement("row",
                            new XElement("volno", "1"), new XElement("cursize", Number(nas, "Volume.TotalSizeMB")))))
                        : Xml(new XElement("Result", "failed"));
                }

                if (!state.Sessions.Contains(request.QueryValue("sid") ?? string.Empty))
                {
                    return NotPassed();
                }

                switch (request.Path)
                {
                    case "/cgi-bin/priv/privRequest.cgi":
                        return PrivRequest(nas, state, request);
                    case "/cgi-bin/priv/privWizard.cgi":
                        return PrivWizard(nas, request);
                    case "/cgi-bin/wizReq.cgi":
                        return AddUser(nas, request);
                    case "/cgi-bin/sys/sysRequest.cgi":
                        state.RecycleBinEnabled = request.QueryValue("recycle_enable") != "0" && state.RecycleBinEnabled;
                        return Passed(new XElement("enable", state.RecycleBinEnabled ? "1" : "0"));
                    case "/cgi-bin/application/appRequest.cgi":
                        // Answers success for any query without acting on its arguments, unlike
                        // QNAP, which carries out the application request.
                        return Passed();
                    default:
                        return HttpResponse.NotFound();
                }
            }
        }

        private static HttpResponse Login(StandInDevice nas, NasState state, HttpRequest request)
        {
            var user = nas.FindUser(request.QueryValue("user") ?? string.Empty);
            // Only users of the admin group can log in here; QNAP's authLogin.cgi also logs in
            // other users and reports whether they are admins.
            if (user == null || user.Group != "admin" || user.Password != Decode(request.QueryValue("pwd")))
            {
                return NotPassed();
            }

            var sid = Guid.NewGuid().ToString("N").Substring(0, 8);
            state.Sessions.Add(sid);
            return Passed(new XElement("authSid", new XCData(sid)));
        }

        private static HttpResponse PrivRequest(StandInDevice nas, NasState state, HttpRequest request)
        {
            switch (request.QueryValue("subfunc"))
            {
                case "user" when request.QueryValue("apply") == "1":
                    foreach (var name in request.Query.Where(pair => pair.Key == "user_list").Select(pair => pair.Value))
                    {
                        nas.RemoveNasUser(name);
                    }

                    return Passed();
                case "user":
                    return Passed(nas.Users.Select(user =>
                    {
                        var quota = state.QuotaEnabled ? nas.NasQuotaMB(user.Name) ?? 0 : 0;
                        // QuotaUsedSize is always 0 in this stub, whereas QNAP reports the space
                        // each user actually uses.
                        return new XElement("user", new XElement("username", new XCData(user.Name)),
                            new XElement("QuotaSize", quota), new XElement("QuotaUsedSize", 0));
                    }).ToArray());
                case "usr_quota" when request.QueryValue("apply") == "1":
                    state.QuotaEnabled = request.QueryValue("quota_enable") == "1";
                    return Passed(new XElement("EnableQuotaValue", state.QuotaEnabled ? "1" : "0"));
                case "usr_quota":
                    return Passed(new XElement("EnableQuotaValue", state.QuotaEnabled ? "1" : "0"),
                        new XElement("volume", new XElement("volumeValue", "1"), new XElement("freeSize", Number(nas, "Volume.FreeSizeMB"))));
                default:
                    return HttpResponse.BadRequest("unknown subfunc");
            }
        }

        private static HttpResponse PrivWizard(StandInDevice nas, HttpRequest request)
        {
            switch (request.QueryValue("wiz_func"))
            {
                case "share_property":
                    var share = nas.Shares.FirstOrDefault(name => string.Equals(name, request.QueryValue("sharename"), StringComparison.OrdinalIgnoreCase));
                    return share == null
                        ? Passed(new XElement("errorValue", "-1"))
                        : Passed(new XElement("shareName", new XCData(share)), new XElement("selectedVol", "1"));
                case "user_password_edit":
                    var error = nas.UpdateUser(request.QueryValue("username") ?? string.Empty,
                        user => new StandInUser(user.Name, Decode(request.QueryValue("password")), user.Group, user.HasPtz, user.Comment));
                    return Passed(new XElement("passwordChange", error == null ? "0" : "-1"));
                default:
                    return HttpResponse.BadRequest("unknown wiz_func");
            }
        }

        private static HttpResponse AddUser(StandInDevice nas, HttpRequest request)
        {
            var name = request.QueryValue("a_username");
            var password = Decode(request.QueryValue("a_passwd"));
            int quota, shareCount;
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password)
                || !int.TryParse(request.QueryValue("custom_quotasize"), NumberStyles.Integer, CultureInfo.InvariantCulture, out quota)
                || !int.TryParse(request.QueryValue("rw_share_len"), NumberStyles.Integer, CultureInfo.InvariantCulture, out shareCount))
            {
                return Passed(new XElement("errorValue", "-1"));
            }

            var shares = Enumerable.Range(0, shareCount).Select(i => request.QueryValue("rw_share" + i.ToString(CultureInfo.InvariantCulture))).ToList();
            return nas.SetNasUser(name, password, request.QueryValue("a_description"), quota, shares) == null
                ? Passed()
                : Passed(new XElement("errorValue", "-2"));
        }

        private static string Decode(string ezEncoded)
        {
            try
            {
                return Encoding.Latin1.GetString(Convert.FromBase64String(ezEncoded ?? string.Empty));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static string Number(StandInDevice nas, string name)
        {
            return nas.GetParameter(name) ?? "0";
        }

        private static HttpResponse Passed(params XElement[] content)
        {
            return Xml(new[] { new XElement("authPassed", "1") }.Concat(content).ToArray());
        }

        private static HttpResponse NotPassed()
        {
            return Xml(new XElement("authPassed", "0"));
        }

        private static HttpResponse Xml(params XElement[] content)
        {
            return HttpResponse.Text(new XElement("QDocument", content).ToString(), contentType: "text/xml; charset=utf-8");
        }

        private sealed class NasState
        {
            public HashSet<string> Sessions { get; } = new HashSet<string>();

            public bool QuotaEnabled { get; set; }

            public bool RecycleBinEnabled { get; set; } = true;
        }
    }
}
