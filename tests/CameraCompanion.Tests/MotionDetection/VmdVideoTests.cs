/*
 * Checks the media setup of the motion detection video. One test registers a live connection point
 * with the streaming-session service and fetches its live URL over HTTP. It then reads the first
 * 14 video frames and checks where the sync points fall. The other test reads the URL stream
 * parameters of MotionDetectionLiveMediaConfiguration without a network.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.MediaStreaming;
using Xunit;

namespace CameraCompanion.Tests.MotionDetection
{
    /// <summary>
    /// The video of the motion detection dialog (its view model is a WPF video control's, so its media configuration is
    /// tested through the program's streaming-session server): the camera's stream with the VMD 3 events of its video source,
    /// at 12 frames a second whatever the stream profile says.
    /// </summary>
    public sealed class VmdVideoTests : IDisposable
    {
        /// <summary>
        /// A single budget for reading all the frames, not a timeout per frame.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;

        public VmdVideoTests()
        {
            program = new StandInProgram(network);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task TheVmdVideoIsTheCamerasStreamAtTwelveFramesASecond()
        {
            var camera = network.Cameras[0];
            camera.SetParameter("StreamProfile.S0.Name", "ACC_High");
            // The profile asks for 10 frames a second, while the test expects sync points 12
            // frames apart.
            camera.SetParameter("StreamProfile.S0.Parameters", "videocodec=h264&resolution=640x360&fps=10");
            var sessions = program.Resolve<IStreamingSessionService>();
            sessions.Start();
            var information = new MediaServerInformation(camera.Address, camera.Port, camera.AdminCredentials, 0);
            var point = new LiveConnectionPoint(information, Guid.NewGuid(), info => { }, rate => { },
                new MotionDetectionLiveMediaConfiguration("ACC_High", false, 0));
            // After registration, the point's Identifier is what the live URL built below refers
            // to.
            sessions.RegisterConnectionPoint(point);

            List<MediaFrame> video;
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier), HttpCompletionOption.ResponseHeadersRead))
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                // Fourteen frames reach past index 12, where the second sync point is expected.
                video = await ReadVideoFramesAsync(stream, 14);
            }

            // The camera marks each second's first frame as a sync point: the 13th frame begins the second second.
            Assert.Equal(new[] { 0, 12 }, video.Select((frame, index) => frame.IsSyncPoint ? index : -1).Where(index => index >= 0));
        }

        [Fact]
        public void TheVmdVideoNamesTheVmd3EventsOfItsVideoSourceAndAFisheyeOverview()
        {
            // The arguments are the stream profile, whether a fisheye overview is wanted, and the
            // video source index. Source 1 yields the topic vmd3_video_2, and the two topics are
            // joined with "|".
            var parameters = new MotionDetectionLiveMediaConfiguration("ACC_High", true, 1).GetUrlStreamParameters();

            Assert.Equal("ACC_High", parameters["streamprofile"]);
            Assert.Equal("1", parameters["overview"]);
            Assert.Equal("on", parameters["event"]);
            Assert.Equal("onvif:RuleEngine/telvonex:VMD3/vmd3_video_2//.|onvif:RuleEngine/telvonex:VMD3/xinternal_1//.", parameters["eventtopic"]);
            // Without an overview, the key is left out entirely rather than set to "0".
            Assert.False(new MotionDetectionLiveMediaConfiguration("ACC_High", false, 0).GetUrlStreamParameters().ContainsKey("overview"));
        }

        /// <summary>
        /// Keeps reading frames until count video frames are collected, dropping frames of other
        /// formats such as events. A null frame fails the test, and the shared timeout cancels the
        /// read if the stream stalls.
        /// </summary>
        private static async Task<List<MediaFrame>> ReadVideoFramesAsync(Stream stream, int count)
        {
            var frames = new List<MediaFrame>();
            using (var timeout = new CancellationTokenSource(Wait))
            {
                while (frames.Count < count)
                {
                    var frame = await MediaFrameFormat.ReadAsync(stream, timeout.Token);
                    Assert.NotNull(frame);
                    if (frame.MajorFormat == MajorFormat.Video)
                    {
                        frames.Add(frame);
                    }
                }
            }

            return frames;
        }
    }
}
