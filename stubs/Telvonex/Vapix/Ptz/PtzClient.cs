// Stand-in for the maker's library Telvonex.Vapix: reads a video source's PTZ capabilities from the device's parameters.
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Vapix.Param;

namespace Telvonex.Vapix.Ptz
{
    public class PtzClient : IPtzClient
    {
        private const string PtzProperty = "Properties.PTZ.PTZ";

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

        private static bool IsTrue(NameValueCollection parameters, string name)
        {
            return string.Equals(parameters[name], "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
