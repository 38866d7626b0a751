using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.Status.Private;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.LiveViewWorkspace
{
    /// <summary>
    /// The live video's status overlay as the main video uses it: the video registers a connection point of the camera
    /// with the streaming-session server, the overlay listens to it, the video element opens the session's URL and, when
    /// the stream ends, reports a connection error, which the overlay shows as the session's error. The video control
    /// itself holds a WPF type and is not loaded here; the test does its part.
    /// </summary>
    public sealed class LiveVideoStatusTests : IDisposable
    {
        /// <summary>
        /// One bound both for the live URL request and for the wait for the session error.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        private readonly IStreamingSessionService sessions;

        public LiveVideoStatusTests()
        {
            program = new StandInProgram(network);
            sessions = program.Resolve<IStreamingSessionService>();
            // The server is started once per test, before any connection point is registered or
            // any live URL requested.
            sessions.Start();
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task TheLiveVideoShowsAWrongCameraPasswordAsInvalidCredentialsAndACameraThatDoesNotAnswerAsNoContact()
        {
            var camera = network.Cameras[0];

            var wrongPassword = await ShowLiveVideoAsync(camera.Address, camera.Port, new NetworkCredential(camera.AdminCredentials.UserName, "wrong"));
            // Nothing listens on a FreePort port, so the connection is refused and the status must
            // be no contact.
            var unreachable = await ShowLiveVideoAsync("127.0.0.1", StandInProgram.FreePort(), camera.AdminCredentials);

            Assert.IsType<InvalidCredentialsStatus>(wrongPassword.Status);
            Assert.IsType<NoContactStatus>(unreachable.Status);
            Assert.False(wrongPassword.IsShowingVideo || wrongPassword.IsWaiting);
            Assert.False(unreachable.IsShowingVideo || unreachable.IsWaiting);
        }

        private async Task<ICameraStatusControlViewModel> ShowLiveVideoAsync(string address, int port, NetworkCredential credentials)
        {
            var status = program.Resolve<ICameraStatusControlViewModel>();
            // The information and rate callbacks are ignored; only the status is checked.
            var point = new LiveConnectionPoint(new MediaServerInformation(address, port, credentials, 0), Guid.NewGuid(),
                information => { }, rate => { }, new LiveMediaConfiguration("ACC_High"));
            // RunContinuationsAsynchronously keeps the code after the await from running inline in
            // the session service's error handler.
            var ended = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            sessions.RegisterConnectionPoint(point);
            status.StartListening(point);
            // The handler is attached before the URL is opened, so this session's error cannot be
            // missed. It filters on the point because both calls share the session service.
            sessions.SessionErrorOccurred += (s, e) =>
            {
                if (e.ConnectionPoint == point)
                {
                    ended.TrySetResult(true);
                }
            };
            // The overlay is put into connecting first, as the video control does before the
            // stream opens.
            status.ReportConnecting();

            using (var client = new HttpClient { Timeout = Wait })
            using (var response = await client.GetAsync(program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier)))
            {
                // The live URL answers OK even when the camera fails; the failure arrives
                // afterwards as a session error.
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }

            await ended.Task.WaitAsync(Wait);
            // The video element's part: when the stream ends it reports a connection error, and
            // the overlay then shows the kind of error the session had.
            status.ReportVideoControlStatus(ActualState.ConnectionError);
            return status;
        }
    }
}
