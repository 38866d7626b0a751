// Stand-in for an IP camera's VAPIX CGIs (param.cgi, pwdgrp.cgi, telvonexns.cgi, jpg/image.cgi, applications/*.cgi, serverreport.cgi) as the camera's web server answers them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// A camera's VAPIX-style CGIs under /vapix-cgi/: each checks the caller's credentials and rights (401 when they
    /// fall short) and answers from the camera's state.
    /// </summary>
    internal static class VapixCgi
    {
        public const string Root = "/vapix-cgi/";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var action = request.QueryValue("action");
            switch (request.Path.Substring(Root.Length))
            {
                case "param.cgi":
                    return Authorized(device, request, ParamCgi.RightsFor(action, "viewer"), () => ParamCgi.Handle(device, request, action));
                case "view/param.cgi":
                    return Authorized(device, request, ParamCgi.RightsFor(action, "viewer"), () => ParamCgi.Handle(device, request, action));
                case "operator/param.cgi":
                    return Authorized(device, request, ParamCgi.RightsFor(action, "operator"), () => ParamCgi.Handle(device, request, action));
                case "admin/param.cgi":
                    return Authorized(device, request, "admin", () => ParamCgi.Handle(device, request, action));
                case "pwdgrp.cgi":
                    return Authorized(device, request, "admin", () => Users(device, request, action));
                case "telvonexns.cgi":
                    // Registering with the maker's dynamic DNS service or leaving it (a server not rebuilt here): the camera answers OK.
                    return Authorized(device, request, "admin", () => HttpResponse.Text("OK\r\n"));
                case "jpg/image.cgi":
                    return Authorized(device, request, "viewer", () => Snapshot(device, request));
                case ApplicationConfigCgi.Path:
                    return Authorized(device, request, "viewer", () => ApplicationConfigCgi.Handle(device, request, Authentication.Authenticate(request, device)));
                case DateCgi.Path:
                    return Authorized(device, request, "admin", () => DateCgi.Handle(device, request));
                case FirmwareUpgradeCgi.Path:
                    return Authorized(device, request, "admin", () => FirmwareUpgradeCgi.Handle(device, request));
                case ServerReportCgi.Path:
                    return Authorized(device, request, "admin", () => ServerReportCgi.Handle(device));
                case StorageCgi.DisksPath:
                    return Authorized(device, request, StorageCgi.RightsFor(action), () => StorageCgi.Disks(device, request, action));
                case StorageCgi.SharesPath:
                    return Authorized(device, request, StorageCgi.RightsFor(action), () => StorageCgi.Shares(device, request, action));
                case PtzCgi.Path:
                    return PtzCgi.Handle(device, request);
                case LightControlCgi.Path:
                    return LightControlCgi.Handle(device, request);
                case RecordListCgi.Path:
                    return Authorized(device, request, "viewer", () => RecordListCgi.Handle(device, request));
                case ActionRulesCgi.Path:
                    return Authorized(device, request, ActionRulesCgi.RightsFor(action), () => ActionRulesCgi.Handle(device, request, action));
                case var cgi when cgi.StartsWith(ApplicationsCgi.Path, StringComparison.Ordinal):
                    return Authorized(device, request, "admin", () => ApplicationsCgi.Handle(device, request, cgi.Substring(ApplicationsCgi.Path.Length)));

                // Disks, shares, action rules, date, recordings and the video stream come with their areas.
                default:
                    return HttpResponse.NotFound();
            }
        }

        private static HttpResponse Authorized(StandInDevice device, HttpRequest request, string group, Func<HttpResponse> answer)
        {
            var user = Authentication.Authenticate(request, device);
            return user != null && user.HasRightsOf(group) ? answer() : Authentication.Challenge(device);
        }

        /// <summary>
        /// pwdgrp.cgi: action=get lists the user names of each group, as lines group="name,name" (admin, operator, viewer,
        /// ptz, digusers); action=add (user, pwd, sgrp, comment), update (user and what changes: pwd, sgrp, comment) and
        /// remove (user) change the camera's accounts and answer "Created account NAME." (Modified, Removed), or an
        /// "# Error" line when the request does not fit the accounts. sgrp names the groups separated by colons
        /// ("viewer:operator:ptz"): the highest is the account's group, "ptz" its PTZ right.
        /// </summary>
        private static HttpResponse Users(StandInDevice device, HttpRequest request, string action)
        {
            var name = request.QueryValue("user");
            if (action != "get" && string.IsNullOrEmpty(name))
            {
                return HttpResponse.Text("# Error: no user given\r\n");
            }

            string error;
            switch (action)
            {
                case "get":
                    return ListUsers(device);
                case "add":
                    var password = request.QueryValue("pwd");
                    string group;
                    bool ptz;
                    if (string.IsNullOrEmpty(password) || !TryReadGroups(request.QueryValue("sgrp"), out group, out ptz))
                    {
                        return HttpResponse.Text("# Error: adding a user needs pwd and sgrp\r\n");
                    }

                    error = device.AddUser(new StandInUser(name, password, group, ptz, request.QueryValue("comment")));
                    return UsersAnswer(error, "Created account " + name + ".");
                case "update":
                    var groups = request.QueryValue("sgrp");
                    string newGroup = null;
                    var newPtz = false;
                    if (groups != null && !TryReadGroups(groups, out newGroup, out newPtz))
                    {
                        return HttpResponse.Text("# Error: unknown groups '" + groups + "'\r\n");
                    }

                    error = device.UpdateUser(name, user => new StandInUser(
                        user.Name,
                        request.QueryValue("pwd") ?? user.Password,
                        groups != null ? newGroup : user.Group,
                        groups != null ? newPtz : user.HasPtz,
                        request.QueryValue("comment") ?? user.Comment));
                    return UsersAnswer(error, "Modified account " + name + ".");
                case "remove":
                    return UsersAnswer(device.RemoveUser(name), "Removed account " + name + ".");
                default:
                    return HttpResponse.BadRequest("# Error: unknown action '" + action + "'");
            }
        }

        private static HttpResponse ListUsers(StandInDevice device)
        {
            var users = device.Users;
            var text = new StringBuilder();
            foreach (var group in new[] { "admin", "operator", "viewer" })
            {
                text.Append(group).Append("=\"").Append(string.Join(",", users.Where(u => u.HasRightsOf(group)).Select(u => u.Name))).Append("\"\r\n");
            }

            text.Append("ptz=\"").Append(string.Join(",", users.Where(u => u.HasPtz).Select(u => u.Name))).Append("\"\r\n");
            text.Append("digusers=\"").Append(string.Join(",", users.Select(u => u.Name))).Append("\"\r\n");
            return HttpResponse.Text(text.ToString());
        }

        private static bool TryReadGroups(string groups, out string group, out bool ptz)
        {
            var names = (groups ?? string.Empty).Split(':', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            ptz = names.Contains("ptz");
            group = new[] { "admin", "operator", "viewer" }.FirstOrDefault(names.Contains);
            return group != null && names.All(name => name == "ptz" || StandInUser.IsGroup(name));
        }

        private static HttpResponse UsersAnswer(string error, string done)
        {
            return HttpResponse.Text((error == null ? done : "# Error: " + error) + "\r\n");
        }

        /// <summary>jpg/image.cgi?camera=N&amp;resolution=WxH: a JPEG of the camera's colour at one of its resolutions.</summary>
        private static HttpResponse Snapshot(StandInDevice device, HttpRequest request)
        {
            int camera = 1;
            var cameraValue = request.QueryValue("camera");
            if (cameraValue != null && !int.TryParse(cameraValue, NumberStyles.None, CultureInfo.InvariantCulture, out camera)
                || camera < 1 || camera > SourceCount(device))
            {
                return HttpResponse.BadRequest("# Error: no camera " + cameraValue);
            }

            var resolutions = (device.GetParameter("Properties.Image.I" + (camera - 1) + ".Resolution")
                    ?? device.GetParameter("Properties.Image.Resolution") ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries);
            var resolution = request.QueryValue("resolution") ?? resolutions.FirstOrDefault();
            if (resolution == null || !resolutions.Contains(resolution, StringComparer.OrdinalIgnoreCase))
            {
                return HttpResponse.BadRequest("# Error: resolution '" + resolution + "' is not supported");
            }

            var size = resolution.ToLowerInvariant().Split('x');
            // The JPEG is built only from the requested size and the device's fixed colour, so
            // every snapshot from one device is a plain image of that colour, where a real
            // camera's snapshot shows what its image source sees at that moment.
            var jpeg = JpegEncoder.Encode(int.Parse(size[0], CultureInfo.InvariantCulture), int.Parse(size[1], CultureInfo.InvariantCulture),
                device.SnapshotColor);
            return new HttpResponse(200, "OK", "image/jpeg", jpeg);
        }

        private static int SourceCount(StandInDevice device)
        {
            int sources, views;
            int.TryParse(device.GetParameter("ImageSource.NbrOfSources"), out sources);
            int.TryParse(device.GetParameter("Properties.Image.NbrOfViews"), out views);
            return Math.Max(1, Math.Max(sources, views));
        }
    }
}
