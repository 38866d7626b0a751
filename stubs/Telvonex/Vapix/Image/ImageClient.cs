// Stand-in for the maker's library Telvonex.Vapix: takes a JPEG snapshot of a video source through the device's jpg/image.cgi.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.Image
{
    public class ImageClient : IImageClient
    {
        public async Task<byte[]> GetSnapshotAsync(VapixVideoSource videoSource, SnapshotOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(videoSource, nameof(videoSource));
            Parameter.RequiresNotNull(options, nameof(options));
            var query = new List<KeyValuePair<string, string>> { VapixHttp.Pair("camera", (videoSource.VideoSourceIndex + 1).ToString(CultureInfo.InvariantCulture)) };
            if (!string.IsNullOrEmpty(options.Resolution))
            {
                query.Add(VapixHttp.Pair("resolution", options.Resolution));
            }

            AddFlag(query, "clock", options.ShowClock);
            AddFlag(query, "date", options.ShowDate);
            AddFlag(query, "text", options.ShowText);
            AddFlag(query, "mirror", options.Mirror);
            AddFlag(query, "overview", options.UseOverview);

            var response = await VapixHttp.GetAsync(videoSource, VapixHttp.CgiRoot + "jpg/image.cgi", query, ct).ConfigureAwait(false);
            var body = response.Body;
            if (!response.ContentType.StartsWith("image/jpeg", StringComparison.OrdinalIgnoreCase) || body.Length < 4
                || body[0] != 0xFF || body[1] != 0xD8)
            {
                throw new VapixProtocolException("The snapshot of " + videoSource + " is no JPEG image (" + response.ContentType + ").");
            }

            return body;
        }

        private static void AddFlag(IList<KeyValuePair<string, string>> query, string name, bool value)
        {
            if (value)
            {
                query.Add(VapixHttp.Pair(name, "1"));
            }
        }
    }
}
