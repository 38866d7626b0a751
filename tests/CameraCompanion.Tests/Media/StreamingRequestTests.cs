/*
 * Checks both ends of the session URL and the camera stream URLs. Live and playback URLs from the
 * URL builder are written as raw HTTP request text and fed to the streaming request parser through
 * a ReadDataAsync callback over those bytes. The parser must give back the session identifier and
 * position, and it must raise StreamingRequestException for malformed requests. The RTSP URL
 * builder is compared with exact strings for live and playback streams.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.Streaming.Private;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamingSessions.Private;
using CameraCompanion.Media.Video;
using Telvonex.MediaStreaming.DataStreaming;
using Xunit;

namespace CameraCompanion.Tests.Media
{
    /// <summary>
    /// The URLs of the video path: the session URL the URL builder makes and the streaming-session server's parser reads
    /// back, and the camera's stream URL that the filter threads open.
    /// </summary>
    public sealed class StreamingRequestTests : IDisposable
    {
        private readonly IContainer container;

        public StreamingRequestTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            container = builder.Build();
        }

        public void Dispose()
        {
            container.Dispose();
        }

        [Fact]
        public async Task PlaybackUrlOfTheUrlBuilderIsParsedBackToItsSessionAndPosition()
        {
            var sessions = container.Resolve<IStreamingSessionService>();
            // The server is started first because the URL builder takes its port from the running
            // server; without it CreateLiveUrl throws, as UrlBuilderNeedsTheSessionServerStarted
            // shows.
            sessions.Start();
            var identifier = Guid.NewGuid();

            var url = container.Resolve<IUrlBuilder>().CreatePlaybackUrl(identifier, TimeSpan.FromSeconds(90.5));
            // The Host header carries the URL's authority; the live test below leaves it out, so
            // the parser does not need it to find the identifier.
            var request = await ParseAsync("GET " + url.PathAndQuery + " HTTP/1.1\r\nHost: " + url.Authority + "\r\n\r\n");

            Assert.Equal(sessions.GetConnectionEndPoint().Port, url.Port);
            Assert.Equal("127.0.0.1", url.Host);
            Assert.Equal(identifier, request.Identifier);
            // 90.5 seconds must come back unchanged, so the position is not cut to whole seconds.
            Assert.Equal(TimeSpan.FromSeconds(90.5), request.Position);
        }

        [Fact]
        public async Task LiveUrlHasNoPosition()
        {
            container.Resolve<IStreamingSessionService>().Start();
            var url = container.Resolve<IUrlBuilder>().CreateLiveUrl(Guid.NewGuid());

            Assert.Null((await ParseAsync("GET " + url.PathAndQuery + " HTTP/1.1\r\n\r\n")).Position);
        }

        /// <summary>
        /// Cases in order: a POST, a path that is no GUID, a position that is no number, a request
        /// line without an HTTP version, and a request without the closing blank line, where the
        /// read callback throws at the end of the data and the parser must report that as a
        /// StreamingRequestException.
        /// </summary>
        [Theory]
        [InlineData("POST /3f2504e0-4f89-11d3-9a0c-0305e82c3301 HTTP/1.1\r\n\r\n")]
        [InlineData("GET /not-a-session HTTP/1.1\r\n\r\n")]
        [InlineData("GET /3f2504e0-4f89-11d3-9a0c-0305e82c3301?position=soon HTTP/1.1\r\n\r\n")]
        [InlineData("GET /3f2504e0-4f89-11d3-9a0c-0305e82c3301\r\n\r\n")]
        [InlineData("GET /3f2504e0-4f89-11d3-9a0c-0305e82c3301 HTTP/1.1\r\n")]
        public async Task RequestThatIsNoStreamingRequestIsRefused(string request)
        {
            await Assert.ThrowsAsync<StreamingRequestException>(() => ParseAsync(request));
        }

        [Fact]
        public void UrlBuilderNeedsTheSessionServerStarted()
        {
            Assert.Throws<InvalidOperationException>(() => container.Resolve<IUrlBuilder>().CreateLiveUrl(Guid.NewGuid()));
        }

        [Fact]
        public void LiveStreamUrlNamesTheVideoSourceCodecAndProfile()
        {
            // Video source index 1 appears as camera=2 in the URL, so the index given is
            // zero-based and the URL's camera number one-based.
            var url = container.Resolve<IRtspUrlBuilder>().CreateLiveUrl("192.168.0.90", 8080, 1, new LiveMediaConfiguration("ACC_Low"));

            Assert.Equal("rtsp://192.168.0.90:8080/telvonex-media/media.amp?camera=2&videocodec=h264&streamprofile=ACC_Low", url.ToString());
        }

        [Fact]
        public void PlaybackStreamUrlNamesTheRecordingAndPull()
        {
            var urls = container.Resolve<IRtspUrlBuilder>();

            Assert.Equal("rtsp://cam:80/telvonex-media/media.amp?recordingid=20240101_120000_ABCD_1", urls.CreatePlaybackUrl("cam", 80, "20240101_120000_ABCD_1").ToString());
            // Passing true adds pull=1 after the recording id; without it the query holds the
            // recording id alone.
            Assert.EndsWith("?recordingid=R1&pull=1", urls.CreatePlaybackUrl("cam", 80, "R1", true).ToString());
        }

        // The parser reads the request from the client's connection as the session server hands it.
        private Task<StreamingRequest> ParseAsync(string request)
        {
            var bytes = Encoding.ASCII.GetBytes(request);
            var read = 0;
            // Each call hands out at most count bytes, starting where the last call stopped, and
            // throws DataStreamingException once every byte has been handed out, as a closed
            // connection would.
            ReadDataAsync readData = (count, ct) =>
            {
                if (read == bytes.Length)
                {
                    throw new DataStreamingException("End of stream reached.");
                }

                // Skip and Take return fewer than count bytes when fewer remain, and read advances
                // by the number actually returned.
                var part = bytes.Skip(read).Take(count).ToArray();
                read += part.Length;
                return Task.FromResult<System.Collections.Generic.IEnumerable<byte>>(part);
            };

            return container.Resolve<IStreamingRequestParser>().ParseAsync(readData, CancellationToken.None);
        }
    }
}
