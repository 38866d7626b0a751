// Stand-in for the maker's library Telvonex.Vapix: reads a video source's PTZ capabilities from the device's parameters
// and moves its PTZ head through HTTP requests to the device's com/ptz.cgi.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Vapix.Param;

namespace Telvonex.Vapix.Ptz
{
    public class PtzClient : IPtzClient
    {
        private const string PtzProperty = "Properties.PTZ.PTZ";
        private const string PtzPath = VapixHttp.CgiRoot + "com/ptz.cgi";
        private const string PresetLinePrefix = "presetposno";

        /// <summary>
        /// Properties.PTZ.PTZ says whether the device has PTZ control; PTZ.Support.S{n} (n = video source index + 1)
        /// says what the video source's control does.
        /// </summary>
        public async Task<PtzCapabilities> GetPtzCapabilitiesAsync(VapixVideoSource videoSource, CancellationToken ct)
        {
            Parameter.RequiresNotNull(videoSource, nameof(videoSource));
            var support = "PTZ.Support.S" + (videoSource.VideoSourceIndex + 1);
            var parameters = await ParamClient.ListAsync(videoSource, UserGroup.Unknown, new[] { PtzProperty, support }, ct).ConfigureAwait(false);
            if (parameters[PtzProperty] != "yes")
            {
                return new PtzCapabilities(false, false, false);
            }

            return new PtzCapabilities(
                IsTrue(parameters, support + ".ContinuousPan") && IsTrue(parameters, support + ".ContinuousTilt"),
                IsTrue(parameters, support + ".ContinuousZoom"),
                IsTrue(parameters, support + ".ServerPreset"));
        }

        public Task ContinuousPanTiltMoveAsync(VapixVideoSource videoSource, int panSpeed, int tiltSpeed, CancellationToken ct)
        {
            return SendAsync(videoSource, "continuouspantiltmove", Number(panSpeed) + "," + Number(tiltSpeed), ct);
        }

        public Task ContinuousZoomMoveAsync(VapixVideoSource videoSource, int zoomSpeed, CancellationToken ct)
        {
            return SendAsync(videoSource, "continuouszoommove", Number(zoomSpeed), ct);
        }

        /// <summary>query=presetposall answers a line presetposnoN=NAME per preset.</summary>
        public async Task<IList<string>> GetPresetNamesAsync(VapixVideoSource videoSource, CancellationToken ct)
        {
            var lines = (await SendAsync(videoSource, "query", "presetposall", ct).ConfigureAwait(false)).Lines;
            var names = new List<string>();
            foreach (var line in lines.Select(line => line.Trim()).Where(line => line.Length > 0))
            {
                var separator = line.IndexOf('=');
                if (!line.StartsWith(PresetLinePrefix, StringComparison.OrdinalIgnoreCase) || separator < 0)
                {
                    throw new VapixProtocolException("Unexpected answer to the preset query: " + line);
                }

                names.Add(line.Substring(separator + 1));
            }

            return names;
        }

        public Task GotoPresetAsync(VapixVideoSource videoSource, string presetName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(presetName, nameof(presetName));
            return SendAsync(videoSource, "gotoserverpresetname", presetName, ct);
        }

        public Task MoveAsync(VapixVideoSource videoSource, PtzDirection direction, CancellationToken ct)
        {
            return SendAsync(videoSource, "move", direction.ToString().ToLowerInvariant(), ct);
        }

        public Task RelativeZoomAsync(VapixVideoSource videoSource, int steps, CancellationToken ct)
        {
            return SendAsync(videoSource, "rzoom", Number(steps), ct);
        }

        public Task CenterOnPointAsync(VapixVideoSource videoSource, int x, int y, int imageWidth, int imageHeight, CancellationToken ct)
        {
            return SendAsync(videoSource, "center", Number(x) + "," + Number(y), ct,
                VapixHttp.Pair("imagewidth", Number(imageWidth)), VapixHttp.Pair("imageheight", Number(imageHeight)));
        }

        private static Task<VapixResponse> SendAsync(VapixVideoSource videoSource, string name, string value, CancellationToken ct,
            params KeyValuePair<string, string>[] more)
        {
            Parameter.RequiresNotNull(videoSource, nameof(videoSource));
            var query = new[]
            {
                VapixHttp.Pair("camera", Number(videoSource.VideoSourceIndex + 1)),
                VapixHttp.Pair(name, value)
            }.Concat(more);
            return VapixHttp.GetAsync(videoSource, PtzPath, query, ct);
        }

        private static string Number(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static bool IsTrue(NameValueCollection parameters, string name)
        {
            return string.Equals(parameters[name], "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
