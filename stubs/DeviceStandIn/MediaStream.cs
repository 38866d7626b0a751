// Stand-in for an IP camera's media streaming (the RTSP stream of /telvonex-media/media.amp, tunnelled in HTTP): each
// video source's live video, per stream profile, as a stream of frames. The tunnel is played as one HTTP GET of the
// media path with the stream's query (camera=N, videocodec, streamprofile, resolution, fps); the body is the stream in
// the wire form of the Telvonex.MediaStreaming stand-in (MediaFrameFormat): per frame 1 byte major format (1 video,
// 4 media type, 5 video information), 1 byte flags (1: sync point), 8 bytes time (UTC ticks), 4 bytes data length and
// the data, little-endian. A stream starts with its media type ("video <codec> <width> <height>") and its video
// information (an identity matrix), then one frame per 1/fps second stamped with the camera's clock: a JPEG of the
// camera's colour at the stream's resolution when the codec is jpeg, otherwise a stand-in payload naming the source,
// profile and frame (the stand-in encodes no H.264), with a sync point each second. It runs until the client leaves.
// When the stream asks audio (audio=1) and the camera's audio is on (Audio.A<source>.Enabled=yes), the media types
// name its audio too ("audio <encoding>", the encoding of its AudioSource) and each video frame is followed by an audio
// frame (major format 2) of the same time.
// A recording (recordingid=) is played by RecordedStream.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    internal static class MediaStream
    {
        public const string Path = "/telvonex-media/media.amp";

        public const string ContentType = "application/x-telvonex-media";

        internal const int DefaultFrameRate = 10;

        private static readonly string[] Codecs = { "h264", "jpeg", "mpeg4" };

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var user = Authentication.Authenticate(request, device);
            if (user == null || !user.HasRightsOf("viewer"))
            {
                return Authentication.Challenge(device);
            }

            if (request.QueryValue("recordingid") != null) return RecordedStream.Handle(device, request);

            int camera = 1;
            var cameraValue = request.QueryValue("camera");
            if (cameraValue != null && !int.TryParse(cameraValue, NumberStyles.None, CultureInfo.InvariantCulture, out camera)
                || camera < 1 || camera > SourceCount(device))
            {
                return HttpResponse.BadRequest("# Error: no camera " + cameraValue);
            }

            // The stream profile's parameters, then the query's own.
            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var profileName = request.QueryValue("streamprofile");
            if (profileName != null)
            {
                var profile = FindProfile(device, profileName);
                if (profile == null)
                {
                    return HttpResponse.BadRequest("# Error: no stream profile " + profileName);
                }

                foreach (var pair in HttpRequest.ParseQuery(profile))
                {
                    parameters[pair.Key] = pair.Value;
                }
            }

            foreach (var pair in request.Query.Where(pair => pair.Key != "streamprofile"))
            {
                parameters[pair.Key] = pair.Value;
            }

            var codec = Value(parameters, "videocodec") ?? "h264";
            if (!Codecs.Contains(codec))
            {
                return HttpResponse.BadRequest("# Error: video codec '" + codec + "' is not supported");
            }

            var resolutions = Resolutions(device, camera);
            var resolution = Value(parameters, "resolution") ?? resolutions.FirstOrDefault();
            if (resolution == null || !resolutions.Contains(resolution, StringComparer.OrdinalIgnoreCase))
            {
                return HttpResponse.BadRequest("# Error: resolution '" + resolution + "' is not supported");
            }

            int fps = DefaultFrameRate;
            var fpsValue = Value(parameters, "fps");
            if (fpsValue != null && (!int.TryParse(fpsValue, NumberStyles.None, CultureInfo.InvariantCulture, out fps) || fps < 0 || fps > 60))
            {
                return HttpResponse.BadRequest("# Error: frame rate '" + fpsValue + "' is not supported");
            }

            if (fps == 0)
            {
                fps = DefaultFrameRate;
            }

            var audio = Value(parameters, "audio") == "1" && device.GetParameter("Audio.A" + (camera - 1) + ".Enabled") == "yes"
                ? device.GetParameter("AudioSource.A" + (device.GetParameter("Audio.A" + (camera - 1) + ".Source") ?? "0") + ".AudioEncoding")
                : null;
            var size = resolution.ToLowerInvariant().Split('x');
            var stream = new LiveStream(device, camera, profileName, codec,
                int.Parse(size[0], CultureInfo.InvariantCulture), int.Parse(size[1], CultureInfo.InvariantCulture), fps, audio);
            return new HttpResponse(200, "OK", ContentType, new byte[0]) { StreamedBody = stream.WriteAsync };
        }

        private static string Value(IDictionary<string, string> parameters, string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) && value.Length > 0 ? value : null;
        }

        // The Parameters of the camera's stream profile of that name, or null.
        internal static string FindProfile(StandInDevice device, string name)
        {
            var profiles = device.ListParameters(new[] { "StreamProfile" }, new List<string>());
            var nameParameter = profiles.FirstOrDefault(parameter => parameter.Key.EndsWith(".Name", StringComparison.OrdinalIgnoreCase) && parameter.Value == name);
            if (nameParameter.Key == null)
            {
                return null;
            }

            var group = nameParameter.Key.Substring(0, nameParameter.Key.Length - ".Name".Length);
            return device.GetParameter(group + ".Parameters") ?? string.Empty;
        }

        // The resolutions of video source N (1, 2, ...).
        internal static string[] Resolutions(StandInDevice device, int camera)
        {
            return (device.GetParameter("Properties.Image.I" + (camera - 1) + ".Resolution")
                    ?? device.GetParameter("Properties.Image.Resolution") ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries);
        }

        private static int SourceCount(StandInDevice device)
        {
            int sources, views;
            int.TryParse(device.GetParameter("ImageSource.NbrOfSources"), out sources);
            int.TryParse(device.GetParameter("Properties.Image.NbrOfViews"), out views);
            return Math.Max(1, Math.Max(sources, views));
        }

        private sealed class LiveStream
        {
            private readonly StandInDevice device;
            private readonly int camera;
            private readonly string profile;
            private readonly string codec;
            private readonly int width;
            private readonly int height;
            private readonly int fps;
            private readonly string audio;

            public LiveStream(StandInDevice device, int camera, string profile, string codec, int width, int height, int fps, string audio)
            {
                this.device = device;
                this.camera = camera;
                this.profile = profile;
                this.codec = codec;
                this.width = width;
                this.height = height;
                this.fps = fps;
                this.audio = audio;
            }

            public async Task WriteAsync(Stream stream, CancellationToken ct)
            {
                var now = device.UtcTime;
                await WriteFrameAsync(stream, 4, true, now, Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture, "video {0} {1} {2}", codec, width, height)
                    + (audio != null ? "\naudio " + audio : string.Empty)), ct);
                var identity = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
                await WriteFrameAsync(stream, 5, true, now, identity.SelectMany(BitConverter.GetBytes).ToArray(), ct);

                var jpeg = codec == "jpeg" ? JpegEncoder.Encode(width, height, device.SnapshotColor) : null;
                var interval = TimeSpan.FromSeconds(1.0 / fps);
                device.LiveStreamStarted();
                try
                {
                    for (long frame = 0; ; frame++)
                    {
                        var isSyncPoint = jpeg != null || frame % fps == 0;
                        var data = jpeg ?? Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0} {1} camera {2} profile {3} frame {4}",
                            codec, device.SerialNumber, camera, profile, frame));
                        var time = device.UtcTime;
                        await WriteFrameAsync(stream, 1, isSyncPoint, time, data, ct);
                        if (audio != null)
                        {
                            await WriteFrameAsync(stream, 2, true, time, Encoding.UTF8.GetBytes(audio + " " + device.SerialNumber + " frame " + frame), ct);
                        }

                        await Task.Delay(interval, ct);
                    }
                }
                finally
                {
                    device.LiveStreamEnded();
                }
            }

            private static async Task WriteFrameAsync(Stream stream, byte format, bool isSyncPoint, DateTime time, byte[] data, CancellationToken ct)
            {
                var bytes = new byte[14 + data.Length];
                bytes[0] = format;
                bytes[1] = (byte)(isSyncPoint ? 1 : 0);
                BitConverter.TryWriteBytes(new Span<byte>(bytes, 2, 8), time.Ticks);
                BitConverter.TryWriteBytes(new Span<byte>(bytes, 10, 4), data.Length);
                Array.Copy(data, 0, bytes, 14, data.Length);
                await stream.WriteAsync(bytes, 0, bytes.Length, ct);
            }
        }
    }
}
