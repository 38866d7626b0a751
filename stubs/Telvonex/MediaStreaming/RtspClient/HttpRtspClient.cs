// Stand-in for the maker's library Telvonex.MediaStreaming: the RTSP client tunnelled in HTTP. The stand-in's tunnel is
// one HTTP GET of the media path with the RTSP URL's query (camera, codec, stream profile, recording), the RTSP Range
// header for a recording, and the server's credentials (Basic or Digest); the answer's body is the stream of frames in
// the wire form of MediaFrameFormat, which the client hands to its filter chain.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Telvonex.Core.Logging;
using Telvonex.MediaStreaming.RtspClient.HttpConnection;

namespace Telvonex.MediaStreaming.Protocols.Rtsp
{
    // An RTSP Range header of a recording: "clock=<start>-[<stop>]" (UTC).
    public class RangeHeader
    {
        private const string ClockFormat = "yyyyMMdd'T'HHmmss.fff'Z'";

        public RangeHeader(DateTime start, DateTime? stop)
        {
            Start = start;
            Stop = stop;
        }

        public DateTime Start { get; }

        public DateTime? Stop { get; }

        public override string ToString()
        {
            return "clock=" + Start.ToUniversalTime().ToString(ClockFormat, CultureInfo.InvariantCulture) + "-"
                + (Stop.HasValue ? Stop.Value.ToUniversalTime().ToString(ClockFormat, CultureInfo.InvariantCulture) : string.Empty);
        }
    }
}

namespace Telvonex.MediaStreaming.RtspClient
{
    public class RtspClientSessionParameters
    {
        public RtspClientSessionParameters(Uri url, string userAgent, string sessionId, bool useMulticast, string range, bool requireAudio)
        {
            Url = url;
            UserAgent = userAgent;
            SessionId = sessionId;
            UseMulticast = useMulticast;
            Range = range;
            RequireAudio = requireAudio;
        }

        public Uri Url { get; }

        public string UserAgent { get; }

        public string SessionId { get; }

        public bool UseMulticast { get; }

        public string Range { get; }

        public bool RequireAudio { get; }
    }

    public class ClockDriftSettings
    {
        public static readonly ClockDriftSettings Inactive = new ClockDriftSettings(false);

        public ClockDriftSettings(bool isActive)
        {
            IsActive = isActive;
        }

        public bool IsActive { get; }
    }

    public class HttpRtspClientConfiguration
    {
        public HttpRtspClientConfiguration(RtspClientSessionParameters sessionParameters, HttpConnectionConfiguration httpConnectionConfiguration, ClockDriftSettings clockDriftSettings, int maxRtpSequenceNumberGap, DateTime? streamStartTime, DateTime? streamStopTime, bool useAbsoluteTime, double defaultFrameRate)
        {
            SessionParameters = sessionParameters;
            HttpConnectionConfiguration = httpConnectionConfiguration;
            ClockDriftSettings = clockDriftSettings;
            MaxRtpSequenceNumberGap = maxRtpSequenceNumberGap;
            StreamStartTime = streamStartTime;
            StreamStopTime = streamStopTime;
            UseAbsoluteTime = useAbsoluteTime;
            DefaultFrameRate = defaultFrameRate;
        }

        public RtspClientSessionParameters SessionParameters { get; }

        public HttpConnectionConfiguration HttpConnectionConfiguration { get; }

        public ClockDriftSettings ClockDriftSettings { get; }

        public int MaxRtpSequenceNumberGap { get; }

        public DateTime? StreamStartTime { get; }

        public DateTime? StreamStopTime { get; }

        public bool UseAbsoluteTime { get; }

        public double DefaultFrameRate { get; }
    }
}

namespace Telvonex.MediaStreaming.RtspClient.HttpConnection
{
    public class HttpConnectionConfiguration
    {
        public HttpConnectionConfiguration(Uri uri, NetworkCredential credentials, TimeSpan connectTimeout, TimeSpan keepConnectionTimeout, string userAgent, bool useProxy, IWebProxy proxy, ICredentials proxyCredentials)
        {
            Uri = uri;
            Credentials = credentials;
            ConnectTimeout = connectTimeout;
            KeepConnectionTimeout = keepConnectionTimeout;
            UserAgent = userAgent;
            UseProxy = useProxy;
            Proxy = proxy;
            ProxyCredentials = proxyCredentials;
        }

        public Uri Uri { get; }

        public NetworkCredential Credentials { get; }

        public TimeSpan ConnectTimeout { get; }

        // How long the connection may stay silent before the server counts as lost.
        public TimeSpan KeepConnectionTimeout { get; }

        public string UserAgent { get; }

        public bool UseProxy { get; }

        public IWebProxy Proxy { get; }

        public ICredentials ProxyCredentials { get; }
    }

    public static class HttpRtspClientInitializer
    {
        // Makes the RTSP client the thread's source, writing into the filter chain.
        public static void InitializeHttpRtspClient(ByteFilterThread filterThread, IMediaFrameWriteFilter output, RtspClient.HttpRtspClientConfiguration configuration)
        {
            filterThread.Source = new HttpRtspClient(configuration, output);
        }
    }

    internal class HttpRtspClient : IMediaSource
    {
        private readonly RtspClient.HttpRtspClientConfiguration configuration;
        private readonly IMediaFrameWriteFilter output;

        public HttpRtspClient(RtspClient.HttpRtspClientConfiguration configuration, IMediaFrameWriteFilter output)
        {
            this.configuration = configuration;
            this.output = output;
        }

        public void Run(CancellationToken ct)
        {
            var http = configuration.HttpConnectionConfiguration;
            var session = configuration.SessionParameters;
            var uri = new UriBuilder(http.Uri) { Query = session.Url.Query.TrimStart('?') }.Uri;

            output.Start();
            try
            {
                using (var handler = new SocketsHttpHandler { Credentials = http.Credentials, ConnectTimeout = http.ConnectTimeout, UseProxy = http.UseProxy, Proxy = http.Proxy })
                using (var client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan })
                using (var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri))
                {
                    request.Headers.TryAddWithoutValidation("User-Agent", http.UserAgent);
                    request.Headers.TryAddWithoutValidation("Accept", MediaFrameFormat.ContentType);
                    request.Headers.TryAddWithoutValidation("x-sessioncookie", Guid.NewGuid().ToString("N"));
                    if (session.Range != null)
                    {
                        request.Headers.TryAddWithoutValidation("Range", session.Range);
                    }

                    Log.Debug("Opening media stream {0}", session.Url);
                    using (var response = Send(client, request, ct))
                    using (var stream = response.Content.ReadAsStream(ct))
                    {
                        ReadFrames(stream, ct);
                    }
                }
            }
            finally
            {
                output.Stop();
            }
        }

        private HttpResponseMessage Send(HttpClient client, HttpRequestMessage request, CancellationToken ct)
        {
            HttpResponseMessage response;
            try
            {
                response = client.Send(request, HttpCompletionOption.ResponseHeadersRead, ct);
            }
            catch (HttpRequestException e)
            {
                throw new NoContactException("No contact with " + request.RequestUri.Authority + ": " + e.Message, e);
            }
            catch (OperationCanceledException e) when (!ct.IsCancellationRequested)
            {
                throw new NoContactException("No answer from " + request.RequestUri.Authority + ".", e);
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.Dispose();
                throw new UnauthorizedMediaAccessException("The media server refused the credentials.");
            }

            if (!response.IsSuccessStatusCode)
            {
                var status = (int)response.StatusCode + " " + response.ReasonPhrase;
                response.Dispose();
                throw new MediaRuntimeException("The media server refused the stream: " + status);
            }

            return response;
        }

        private void ReadFrames(Stream stream, CancellationToken ct)
        {
            var stop = configuration.StreamStopTime;
            while (true)
            {
                MediaFrame frame;
                using (var silence = CancellationTokenSource.CreateLinkedTokenSource(ct))
                {
                    silence.CancelAfter(configuration.HttpConnectionConfiguration.KeepConnectionTimeout);
                    try
                    {
                        frame = MediaFrameFormat.ReadAsync(stream, silence.Token).GetAwaiter().GetResult();
                    }
                    catch (OperationCanceledException e) when (!ct.IsCancellationRequested)
                    {
                        throw new NoContactException("The media server stopped sending.", e);
                    }
                    catch (Exception e) when (e is IOException || e is HttpRequestException || e is SocketException)
                    {
                        ct.ThrowIfCancellationRequested();
                        throw new NoContactException("The media stream broke off: " + e.Message, e);
                    }
                }

                if (frame == null || frame.MajorFormat == MajorFormat.EndOfStream)
                {
                    return;
                }

                if (stop.HasValue && frame.MajorFormat == MajorFormat.Video && frame.StartTime > stop.Value)
                {
                    return;
                }

                output.Write(frame);
            }
        }
    }
}
