using System;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The frames of a stretch of a recording read for the frame-by-frame dialog (the dialog's view models hold WPF
    /// bitmaps and cannot load in the test host: the transcoding service under them is tested). The stand-in camera's
    /// recordings are H.264, which the program has no decoder for here, and the images come only from JPEG video.
    /// </summary>
    public sealed class FrameByFrameTests : IDisposable
    {
        private static readonly DateTime Day = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        private readonly StandInDevice device;
        private readonly Camera camera;

        public FrameByFrameTests()
        {
            program = new StandInProgram(network);
            device = network.Cameras[1];
            device.SetDisk("SD_DISK", "mounted", "fat32");
            camera = program.AddToSite(device);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task RecordingThatCannotBeReadOrDecodedEndsTheTranscodingWithItsReason()
        {
            var transcoder = program.Resolve<IStreamTranscodeService>();
            var recording = device.AddRecording("SD_DISK", 1, Day.AddHours(12), Day.AddHours(12).AddMinutes(1), "ACC_Continuous", 640, 360, 10);

            var undecodable = await Assert.ThrowsAsync<TranscodeStreamException>(() =>
                transcoder.GetImagesAsync(camera, recording.Id, Day.AddHours(12).AddSeconds(10), Day.AddHours(12).AddSeconds(18)));
            Assert.Contains("h264", undecodable.Message);

            device.SetDisk("SD_DISK", "unmounted", "fat32");
            var unreadable = await Assert.ThrowsAsync<TranscodeStreamException>(() =>
                transcoder.GetImagesAsync(camera, recording.Id, Day.AddHours(12).AddSeconds(10), Day.AddHours(12).AddSeconds(18)));
            Assert.StartsWith("The recording could not be read", unreadable.Message);
        }
    }
}
