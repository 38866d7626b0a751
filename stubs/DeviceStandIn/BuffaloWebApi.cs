// Stand-in for a Buffalo TeraStation NAS's web API (JSON-RPC posted to /nasapi on port 80) as the program's BuffaloNasApi calls it:
// acc.ListUsers, acc.AddUser, acc.ModifyUser, acc.DeleteUsers, acc.GetShareInfo, acc.ListVolumes, acc.SetRecycleBinInfo, answering
// from the NAS's users, shares and volume.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DeviceStandIn
{
    /// <summary>
    /// The NAS's web API on its address, port <see cref="Port"/> (started by StandInDevice.TryStartNasWebApi). Every request
    /// is a JSON-RPC 2.0 call (<c>{"jsonrpc":"2.0","id":..,"method":..,"params":{"admin_username":..,"admin_password":..,..}}</c>)
    /// answered with a <c>result</c> or an <c>error</c> (<c>code</c>, <c>message</c>, <c>data</c>): -128 when the admin
    /// user is not the NAS's or its password is wrong (as for the program's check with the user "dummy"), -110 when it is
    /// no admin, -32601 for a method the NAS lacks, -32602 for a share or user it lacks. The one volume ("array1") has the
    /// size and free room of the NAS's parameters Volume.TotalSizeMB and Volume.FreeSizeMB (answered in KB); quotas are
    /// given in GB and listed in KB.
    /// </summary>
    internal static class BuffaloWebApi
    {
        public const string Manufacturer = "Buffalo";

        public const int Port = 80;

        private const string VolumeId = "array1";
        private const int FailedToLogin = -128;
        private const int InvalidLogin = -110;
        private const int MethodNotFound = -32601;
        private const int InvalidParams = -32602;

        public static HttpResponse Handle(StandInDevice nas, HttpRequest request)
        {
            if (request.Path != "/nasapi" || request.Method != "POST")
            {
                return HttpResponse.NotFound();
            }

            JsonObject call;
            try
            {
                call = JsonNode.Parse(Encoding.UTF8.GetString(request.Body ?? new byte[0])) as JsonObject;
            }
            catch (JsonException)
            {
                call = null;
            }

            var id = call?["id"]?.DeepClone();
            var parameters = call?["params"] as JsonObject;
            if (parameters == null)
            {
                return Error(id, -32700, "Parse error", "the request is no JSON-RPC call.");
            }

            var adminName = Text(parameters, "admin_username");
            var admin = nas.FindUser(adminName ?? string.Empty);
            if (admin == null)
            {
                return Error(id, FailedToLogin, "Failed to login", "acc.serv could not resolve requested user(" + adminName + ") as an user.");
            }

            if (admin.Password != Text(parameters, "admin_password"))
            {
                return Error(id, FailedToLogin, "Failed to login", "wrong password for " + adminName + ".");
            }

            if (admin.Group != "admin")
            {
                return Error(id, InvalidLogin, "Invalid login", "this method can only be called by admins.");
            }

            switch (Text(call, "method"))
            {
                case "acc.ListUsers":
                    return Result(id, new JsonObject { ["user_list"] = new JsonArray(nas.Users.Select(user => (JsonNode)new JsonObject
                    {
                        ["username"] = user.Name,
                        ["quota_size"] = (long)(nas.NasQuotaMB(user.Name) ?? 0) * 1024,
                        ["quota_used_size"] = new JsonArray(new JsonObject { ["usage"] = 0 })
                    }).ToArray()) });
                case "acc.AddUser":
                    return SetUsers(nas, id, parameters, true);
                case "acc.ModifyUser":
                    return SetUsers(nas, id, parameters, false);
                case "acc.DeleteUsers":
                    foreach (var name in Names(parameters, "user_names"))
                    {
                        nas.RemoveNasUser(name);
                    }

                    return Result(id, new JsonObject());
                case "acc.GetShareInfo":
                case "acc.SetRecycleBinInfo":
                    var share = nas.Shares.FirstOrDefault(name => string.Equals(name, Text(parameters, "share_name"), StringComparison.OrdinalIgnoreCase));
                    if (share == null)
                    {
                        return Error(id, InvalidParams, "Invalid params", "no share '" + Text(parameters, "share_name") + "'.");
                    }

                    return Text(call, "method") == "acc.GetShareInfo"
                        ? Result(id, new JsonObject { ["share_name"] = share, ["volume_id"] = VolumeId })
                        : Result(id, new JsonObject());
                case "acc.ListVolumes":
                    return Result(id, new JsonObject { ["volume_list"] = new JsonArray(new JsonObject
                    {
                        ["volume_id"] = VolumeId,
                        ["total_size"] = Kilobytes(nas, "Volume.TotalSizeMB"),
                        ["free_size"] = Kilobytes(nas, "Volume.FreeSizeMB")
                    }) });
                default:
                    return Error(id, MethodNotFound, "Method not found", "no method '" + Text(call, "method") + "'.");
            }
        }

        // acc.AddUser and acc.ModifyUser: the users of "user_list" (or the one the params name by "target_username"), each with
        // its password, description, shares with write access and quota (GB). A new user of an existing name, or a change of
        // one the NAS lacks, fails the call.
        private static HttpResponse SetUsers(StandInDevice nas, JsonNode id, JsonObject parameters, bool add)
        {
            var users = parameters["user_list"] is JsonArray list ? list.OfType<JsonObject>().ToList() : new List<JsonObject> { parameters };
            foreach (var user in users)
            {
                var name = Text(user, add ? "username" : "target_username");
                if (string.IsNullOrEmpty(name) || (nas.FindUser(name) != null) == add || (add && string.IsNullOrEmpty(Text(user, "password"))))
                {
                    return Error(id, InvalidParams, "Invalid params", (add ? "cannot add the user '" : "no user '") + name + "'.");
                }

                var quotaGB = user["quota_size"] is JsonValue quota ? quota.GetValue<int>() : (nas.NasQuotaMB(name) ?? 0) / 1024;
                var error = nas.SetNasUser(name, Text(user, "password"), Text(user, "description"), quotaGB * 1024, Names(user, "share_names_with_write_access"));
                if (error != null)
                {
                    return Error(id, InvalidParams, "Invalid params", error);
                }
            }

            return Result(id, new JsonObject());
        }

        private static long Kilobytes(StandInDevice nas, string parameter)
        {
            long megabytes;
            return long.TryParse(nas.GetParameter(parameter), NumberStyles.Integer, CultureInfo.InvariantCulture, out megabytes) ? megabytes * 1024 : 0;
        }

        private static string Text(JsonObject node, string name)
        {
            return node[name] is JsonValue value && value.TryGetValue(out string text) ? text : null;
        }

        private static IList<string> Names(JsonObject node, string name)
        {
            return node[name] is JsonArray array ? array.Select(item => item?.GetValue<string>()).Where(item => item != null).ToList() : new List<string>();
        }

        private static HttpResponse Result(JsonNode id, JsonObject result)
        {
            return Json(new JsonObject { ["jsonrpc"] = "2.0", ["id"] = id, ["result"] = result });
        }

        private static HttpResponse Error(JsonNode id, int code, string message, string data)
        {
            return Json(new JsonObject { ["jsonrpc"] = "2.0", ["id"] = id, ["error"] = new JsonObject { ["code"] = code, ["message"] = message, ["data"] = data } });
        }

        private static HttpResponse Json(JsonObject answer)
        {
            return HttpResponse.Text(answer.ToJsonString(), contentType: "application/json");
        }
    }
}
