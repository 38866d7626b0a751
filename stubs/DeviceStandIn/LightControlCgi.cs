// Stand-in for a camera's light control API (VAPIX lightcontrol.cgi, JSON) as the camera's web server answers it.
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DeviceStandIn
{
    /// <summary>
    /// lightcontrol.cgi takes a posted JSON request {"apiVersion":"1.0","method":..,"params":{"lightID":"led0",..}}:
    /// getLightStatus (viewers; answers "data":{"status":true|false}), activateLight, deactivateLight and
    /// setManualIntensity ("intensity" 0..100) (operators). It answers {"apiVersion","method","data"} or, for a camera
    /// without a light, another light, an unknown method or a bad value, {"error":{"code","message"}}.
    /// </summary>
    internal static class LightControlCgi
    {
        public const string Path = "lightcontrol.cgi";
        private const string LightId = "led0";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var user = Authentication.Authenticate(request, device);
            if (user == null || !user.HasRightsOf("viewer"))
            {
                return Authentication.Challenge(device);
            }

            JsonObject call;
            try
            {
                // The request's context member is never read and never returned, and every answer
                // carries apiVersion 1.0 whatever version was asked for, whereas the camera echoes
                // a client's context string back in its answer.
                call = JsonNode.Parse(request.Body == null ? string.Empty : Encoding.UTF8.GetString(request.Body)) as JsonObject;
            }
            catch (JsonException)
            {
                call = null;
            }

            if (call == null)
            {
                return Error(null, 4000, "Invalid JSON request");
            }

            var method = (string)call["method"];
            var parameters = call["params"] as JsonObject;
            if (!device.HasLight)
            {
                return Error(method, 2004, "The device has no light");
            }

            if (parameters == null || (string)parameters["lightID"] != LightId)
            {
                return Error(method, 2003, "Unknown light");
            }

            if (method != "getLightStatus" && !user.HasRightsOf("operator"))
            {
                return Authentication.Challenge(device);
            }

            switch (method)
            {
                case "getLightStatus":
                    return Answer(method, new JsonObject { ["status"] = device.IsLightOn });
                case "activateLight":
                    device.IsLightOn = true;
                    return Answer(method, new JsonObject());
                case "deactivateLight":
                    device.IsLightOn = false;
                    return Answer(method, new JsonObject());
                case "setManualIntensity":
                    var intensity = parameters["intensity"];
                    int value;
                    try
                    {
                        value = intensity == null ? -1 : (int)intensity;
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidOperationException)
                    {
                        value = -1;
                    }

                    if (value < 0 || value > 100)
                    {
                        return Error(method, 2002, "Invalid intensity");
                    }

                    device.LightIntensity = value;
                    return Answer(method, new JsonObject());
                default:
                    return Error(method, 2001, "Unknown method");
            }
        }

        private static HttpResponse Answer(string method, JsonObject data)
        {
            return Json(new JsonObject { ["apiVersion"] = "1.0", ["method"] = method, ["data"] = data });
        }

        private static HttpResponse Error(string method, int code, string message)
        {
            return Json(new JsonObject { ["apiVersion"] = "1.0", ["method"] = method, ["error"] = new JsonObject { ["code"] = code, ["message"] = message } });
        }

        private static HttpResponse Json(JsonObject document)
        {
            return HttpResponse.Text(document.ToJsonString(), contentType: "application/json");
        }
    }
}
