// Stand-in for the maker's library Telvonex.Vapix: controls a camera's LED light through JSON requests posted to the
// device's lightcontrol.cgi.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.LightControl
{
    public class LightControlClient : ILightControlClient
    {
        private const string Path = VapixHttp.CgiRoot + "lightcontrol.cgi";
        private const string LightId = "led0";

        public async Task TurnLightOnAsync(VapixDevice device, int lightLevel, CancellationToken ct)
        {
            await CallAsync(device, "setManualIntensity", new JsonObject { ["lightID"] = LightId, ["intensity"] = lightLevel }, ct).ConfigureAwait(false);
            await CallAsync(device, "activateLight", new JsonObject { ["lightID"] = LightId }, ct).ConfigureAwait(false);
        }

        public Task TurnLightOffAsync(VapixDevice device, CancellationToken ct)
        {
            return CallAsync(device, "deactivateLight", new JsonObject { ["lightID"] = LightId }, ct);
        }

        public async Task<bool> GetIsLightOnAsync(VapixDevice device, CancellationToken ct)
        {
            var data = await CallAsync(device, "getLightStatus", new JsonObject { ["lightID"] = LightId }, ct).ConfigureAwait(false);
            var status = data["status"];
            if (status == null || status.GetValueKind() is not (JsonValueKind.True or JsonValueKind.False))
            {
                throw new VapixProtocolException("The light status of " + device + " has no status.");
            }

            return (bool)status;
        }

        /// <summary>Posts {"apiVersion":"1.0","method":..,"params":..}; answers the reply's "data", or throws its "error".</summary>
        private static async Task<JsonObject> CallAsync(VapixDevice device, string method, JsonObject parameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            var request = new JsonObject { ["apiVersion"] = "1.0", ["method"] = method, ["params"] = parameters };
            var response = await VapixHttp.PostAsync(device, Path, new System.Collections.Generic.KeyValuePair<string, string>[0],
                Encoding.UTF8.GetBytes(request.ToJsonString()), "application/json", ct).ConfigureAwait(false);

            JsonObject reply;
            try
            {
                reply = JsonNode.Parse(response.Text) as JsonObject;
            }
            catch (JsonException e)
            {
                throw new VapixProtocolException("The light control answer of " + device + " is not JSON: " + e.Message, e);
            }

            if (reply == null)
            {
                throw new VapixProtocolException("The light control answer of " + device + " is not a JSON object.");
            }

            var error = reply["error"] as JsonObject;
            if (error != null)
            {
                throw new VapixException("The light control of " + device + " refused " + method + ": " + (string)error["message"] + " (" + error["code"] + ")");
            }

            var data = reply["data"] as JsonObject;
            if (data == null)
            {
                throw new VapixProtocolException("The light control answer of " + device + " to " + method + " has no data.");
            }

            return data;
        }
    }
}
