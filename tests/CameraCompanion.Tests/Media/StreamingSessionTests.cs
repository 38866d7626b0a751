/*
 * Runs the streaming-session server against the first camera of a StandInNetwork, whose stream
 * profile S0 is set to H.264 at 640x360 and 10 fps. Each test registers a LiveConnectionPoint with
 * the camera's address and credentials, builds the live session URL and reads it with HttpClient,
 * decoding the body into media frames with MediaFrameFormat. Errors raised through
 * SessionErrorOccurred are collected in a locked list and counted on a semaphore, so a test can
 * wait for one to arrive. The tests cover frames and audio reaching the client, the camera stream
 * ending when the client leaves, error kinds for bad credentials, an unreachable port and an
 * unknown profile, and the 404 and 400 answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.Video.Private;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using LantaRia;
using Telvonex.MediaStreaming;
using Xunit;

namespace CameraCompanion.Tests.Media
{
    /// <summary>
    /// The program's streaming-session server, as the video control uses it: a connection point of a camera's live
    /// video registered, the URL the URL builder makes for it opened by a client (the video element's part).
    /// </summary>
    public sealed class StreamingSessionTests : IDisposable
    {
        private const string ProfileName = "ACC_High";
        /// <summary>
        /// Upper bound for every wait in these tests: frame reads, HTTP timeouts, error arrival and
        /// polling of the camera's stream count.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        private readonly StandInDevice camera;
        private readonly IStreamingSessionService sessions;
        /// <summary>
        /// Filled from the event handler, which may run on another thread, so every access takes
        /// the lock.
        /// </summary>
        private readonly List<StreamingSessionError> errors = new List<StreamingSessionError>();
        /// <summary>
        /// Starts at zero and is released once per error, so each NextErrorsAsync call consumes one
        /// raised error.
        /// </summary>
        private readonly SemaphoreSlim errorRaised = new SemaphoreSlim(0);

        public StreamingSessionTests()
        {
            program = new StandInProgram(network);
            camera = network.Cameras[0];
            // Gives the camera's profile S0 the name ProfileName, so registrations that ask for
            // ProfileName find it; its parameters set the codec and size that the media type frame
            // must report.
            camera.SetParameter("StreamProfile.S0.Name", ProfileName);
            camera.SetParameter("StreamProfile.S0.Parameters", "videocodec=h264&resolution=640x360&fps=10");

            sessions = program.Resolve<IStreamingSessionService>();
            // The handler is subscribed before Start so that no session's error can be missed.
            sessions.SessionErrorOccurred += (s, e) =>
            {
                lock (errors)
                {
                    errors.Add(e.Error);
                }

                errorRaised.Release();
            };
            sessions.Start();
        }

        public void Dispose()
        {
            // The program is disposed before the network it runs on.
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task LiveFramesOfTheCameraReachTheClientOfTheSessionUrl()
        {
            var videoInformation = new TaskCompletionSource<VideoInformation>();
            // The video information callback completes a task because it may run after the frames
            // are read; TrySetResult ignores any later calls.
            var point = Register(camera.AdminCredentials, ProfileName, info => videoInformation.TrySetResult(info));
            var connected = new TaskCompletionSource<ConnectionPoint>();
            sessions.ClientConnected += (s, e) => connected.TrySetResult(e.ConnectionPoint);
            var url = program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier);

            using (var client = new HttpClient())
            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                // Eight frames are enough to hold the media type frame and the at least three
                // video frames asserted below.
                var frames = await ReadFramesAsync(stream, 8);

                // Assert.IsType checks the frame's type and casts it for the media type checks.
                var mediaType = Assert.IsType<MediaTypeFrame>(frames.First(frame => frame.MajorFormat == MajorFormat.MediaType));
                Assert.Equal("video h264 640 360", mediaType.MediaTypes.VideoMediaType.ToString());
                var video = frames.Where(frame => frame.MajorFormat == MajorFormat.Video).ToList();
                Assert.True(video.Count >= 3);
                // The payload of the first video frame must contain the text naming the camera and
                // the requested profile.
                Assert.Contains("camera 1 profile " + ProfileName, Encoding.UTF8.GetString(video[0].GetData()));
                Assert.True(video[0].IsSyncPoint);
                // Zip pairs each video frame with the next one, so start times must strictly
                // increase.
                Assert.True(video.Zip(video.Skip(1), (a, b) => b.StartTime > a.StartTime).All(later => later));
                // The last frame's start time must lie within Wait before the camera's clock.
                Assert.InRange(video.Last().StartTime, camera.UtcTime - Wait, camera.UtcTime);
            }

            // The connected event must pass the very connection point that was registered, not an
            // equal one.
            Assert.Same(point, await connected.Task.WaitAsync(Wait));
            // The expected matrix is the 3x3 identity, written row by row.
            Assert.Equal(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }, (await videoInformation.Task.WaitAsync(Wait)).VideoTransformationMatrix);
        }

        [Fact]
        public async Task CameraAudioReachesTheClientWhenTheProfileAsksItAndTheCameraHasItOn()
        {
            camera.SetParameter("StreamProfile.S0.Parameters", "videocodec=h264&resolution=640x360&fps=10&audio=1");
            // The same audio-requesting profile is read twice: first with the camera's audio left
            // as it is, then with Audio.A0.Enabled set to yes.
            var off = await ReadSessionAsync(12);
            camera.SetParameter("Audio.A0.Enabled", "yes");
            var on = await ReadSessionAsync(12);

            // With audio off, the media type has no audio part and no audio frames arrive; with it
            // on, G.711 audio shows in both the media type and the frames.
            Assert.Null(off.OfType<MediaTypeFrame>().First().MediaTypes.AudioMediaType);
            Assert.DoesNotContain(off, frame => frame.MajorFormat == MajorFormat.Audio);
            Assert.Equal("audio g711", on.OfType<MediaTypeFrame>().First().MediaTypes.AudioMediaType.ToString());
            Assert.Contains(on, frame => frame.MajorFormat == MajorFormat.Audio);
        }

        [Fact]
        public async Task ClientThatLeavesEndsTheCameraStream()
        {
            var point = Register(camera.AdminCredentials, ProfileName, info => { });
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier), HttpCompletionOption.ResponseHeadersRead))
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                await ReadFramesAsync(stream, 3);
                // While the client is reading, exactly one live stream is open on the camera.
                Assert.Equal(1, camera.LiveStreamCount);
            }

            // Once the using blocks have closed the connection, the stream count is polled every
            // 50 ms until it reaches zero or Wait has passed, since the camera stream ends some
            // time after the client leaves.
            var deadline = DateTime.UtcNow + Wait;
            while (camera.LiveStreamCount > 0 && DateTime.UtcNow < deadline)
            {
                await Task.Delay(50);
            }

            Assert.Equal(0, camera.LiveStreamCount);
        }

        [Fact]
        public async Task WrongCameraPasswordEndsTheSessionAsUnauthorized()
        {
            var point = Register(new NetworkCredential(camera.AdminCredentials.UserName, "wrong"), ProfileName, info => { });

            await OpenAndReadToEndAsync(program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier));

            // Each test class instance starts with an empty list, so exactly one error is expected
            // here.
            Assert.Equal(new[] { StreamingSessionError.UnauthorizedAccess }, await NextErrorsAsync());
        }

        [Fact]
        public async Task VideoElementOpensASessionAtItsFirstFrameAndOneThatNeverStartsIsAConnectionError()
        {
            var urls = program.Resolve<IUrlBuilder>();
            var refused = Register(new NetworkCredential(camera.AdminCredentials.UserName, "wrong"), ProfileName, info => { });

            // OpenAsync throws for a session that never sends a frame and returns for one that
            // does; the returned stream is disposed so that session ends.
            var error = await Assert.ThrowsAsync<TelvonexVideoException>(() => VideoSource.OpenAsync(urls.CreateLiveUrl(refused.Identifier), CancellationToken.None));
            var opened = await VideoSource.OpenAsync(urls.CreateLiveUrl(Register(camera.AdminCredentials, ProfileName, info => { }).Identifier), CancellationToken.None);
            opened.Stream.Dispose();

            Assert.Equal(ActualState.ConnectionError, program.Resolve<IVideoExceptionHandler>().GetErrorStateForException(error));
            // Opening stops at the first video frame, so the last frame read is video, with a
            // media type frame read before it.
            Assert.Equal(MajorFormat.Video, opened.Frames.Last().MajorFormat);
            Assert.Contains(opened.Frames, frame => frame is MediaTypeFrame);
        }

        [Fact]
        public async Task CameraThatDoesNotAnswerEndsTheSessionAsNoContact()
        {
            // A free local port that nothing listens on, so the session cannot reach a camera
            // there.
            var information = new MediaServerInformation("127.0.0.1", StandInProgram.FreePort(), camera.AdminCredentials, 0);
            var point = new LiveConnectionPoint(information, Guid.NewGuid(), info => { }, rate => { }, new LiveMediaConfiguration(ProfileName));
            // Registered directly rather than through Register, which would use the camera's own
            // address and port.
            sessions.RegisterConnectionPoint(point);

            await OpenAndReadToEndAsync(program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier));

            Assert.Equal(new[] { StreamingSessionError.NoContact }, await NextErrorsAsync());
        }

        [Fact]
        public async Task StreamProfileTheCameraLacksEndsTheSessionWithAnError()
        {
            // A profile name the camera does not define; it is reported as Unknown, not as an
            // error of its own.
            var point = Register(camera.AdminCredentials, "NoSuchProfile", info => { });

            await OpenAndReadToEndAsync(program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier));

            Assert.Equal(new[] { StreamingSessionError.Unknown }, await NextErrorsAsync());
        }

        [Fact]
        public async Task UnknownOrUnregisteredSessionIsNotFound()
        {
            var point = Register(camera.AdminCredentials, ProfileName, info => { });
            // An unregistered point must answer 404 in the same way as an identifier that was
            // never registered.
            sessions.UnregisterConnectionPoint(point);
            var urls = program.Resolve<IUrlBuilder>();

            using (var client = new HttpClient())
            {
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(urls.CreateLiveUrl(point.Identifier))).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(urls.CreateLiveUrl(Guid.NewGuid()))).StatusCode);
            }
        }

        [Fact]
        public async Task RequestThatIsNoStreamingRequestIsBadRequest()
        {
            var endPoint = sessions.GetConnectionEndPoint();
            using (var client = new HttpClient())
            {
                // A POST, and a GET whose path is no GUID, both get 400, unlike a well-formed GET
                // for an unknown session, which gets 404.
                var post = await client.PostAsync("http://" + endPoint + "/" + Guid.NewGuid(), new ByteArrayContent(new byte[0]));
                Assert.Equal(HttpStatusCode.BadRequest, post.StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("http://" + endPoint + "/not-a-session")).StatusCode);
            }
        }

        /// <summary>
        /// Registers a live connection point at the camera's address and port with the credentials
        /// and profile given; the rate callback does nothing.
        /// </summary>
        private LiveConnectionPoint Register(NetworkCredential credentials, string profile, Action<VideoInformation> videoInfoAction)
        {
            var information = new MediaServerInformation(camera.Address, camera.Port, credentials, 0);
            var point = new LiveConnectionPoint(information, Guid.NewGuid(), videoInfoAction, rate => { }, new LiveMediaConfiguration(profile));
            sessions.RegisterConnectionPoint(point);
            return point;
        }

        private async Task<List<MediaFrame>> ReadSessionAsync(int count)
        {
            var point = Register(camera.AdminCredentials, ProfileName, info => { });
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier), HttpCompletionOption.ResponseHeadersRead))
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                return await ReadFramesAsync(stream, count);
            }
        }

        /// <summary>
        /// Reads exactly count frames and fails on a null frame (stream ended) or when Wait passes,
        /// since the token cancels the pending read.
        /// </summary>
        private static async Task<List<MediaFrame>> ReadFramesAsync(Stream stream, int count)
        {
            var frames = new List<MediaFrame>();
            using (var timeout = new CancellationTokenSource(Wait))
            {
                while (frames.Count < count)
                {
                    var frame = await MediaFrameFormat.ReadAsync(stream, timeout.Token);
                    Assert.NotNull(frame);
                    frames.Add(frame);
                }
            }

            return frames;
        }

        // The session answers 200 and ends its stream when the camera's does.
        private static async Task OpenAndReadToEndAsync(Uri url)
        {
            // Without ResponseHeadersRead, GetAsync buffers the whole body, so it returns only
            // after the session's stream ends; the client timeout bounds that wait.
            using (var client = new HttpClient { Timeout = Wait })
            using (var response = await client.GetAsync(url))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
        }

        private async Task<StreamingSessionError[]> NextErrorsAsync()
        {
            // Fails the test if no error arrives within Wait; the list is copied under the lock so
            // later errors cannot change the returned array.
            Assert.True(await errorRaised.WaitAsync(Wait));
            lock (errors)
            {
                return errors.ToArray();
            }
        }
    }
}
