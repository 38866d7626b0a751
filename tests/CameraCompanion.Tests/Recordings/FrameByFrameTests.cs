using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The frames of a stretch of a recording read for the frame-by-frame dialog, from which it steps to the next and
    /// previous frame and saves one (the dialog's view models hold WPF bitmaps and cannot load in the test host: the
    /// transcoding service under them is tested). The images come from a recording made in JPEG; the program has no H.264
    /// decoder here.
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
            // Recordings can be read only from a mounted disk. The second test unmounts it to
            // force a read error.
            device.SetDisk("SD_DISK", "mounted", "fat32");
            camera = program.AddToSite(device);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task FramesOfAStretchOfARecordingAreReadAsImagesInTheirOrder()
        {
            // The 10 is frames a second, as the count below uses. JPEG is chosen because the
            // program has no H.264 decoder here.
            var recording = device.AddRecording("SD_DISK", 1, Day.AddHours(12), Day.AddHours(12).AddMinutes(1), "ACC_Continuous", 640, 360, 10, codec: "jpeg");
            var reported = new List<double>();

            var frames = await program.Resolve<IStreamTranscodeService>().GetImagesAsync(camera, recording.Id,
                Day.AddHours(12).AddSeconds(10), Day.AddHours(12).AddSeconds(18), new Telvonex.Core.Threading.Progress<double>(reported.Add));

            // 8 s at 10 frames a second gives 80 frames. The one more is there because both ends,
            // 10 s and 18 s, are included.
            Assert.Equal(8 * 10 + 1, frames.Count);
            Assert.Equal(Day.AddHours(12).AddSeconds(10), frames.First().Timestamp);
            Assert.Equal(Day.AddHours(12).AddSeconds(18), frames.Last().Timestamp);
            Assert.Equal(frames.OrderBy(frame => frame.Timestamp).Select(frame => frame.Timestamp), frames.Select(frame => frame.Timestamp));
            // Every JPEG image opens with FF D8.
            Assert.All(frames, frame => Assert.Equal(new byte[] { 0xFF, 0xD8 }, frame.GetImageData().Take(2)));
            // The last progress report is exactly 1.
            Assert.Equal(1d, reported.Last());
        }

        [Fact]
        public async Task RecordingThatCannotBeReadOrDecodedEndsTheTranscodingWithItsReason()
        {
            var transcoder = program.Resolve<IStreamTranscodeService>();
            // Without a codec argument the recording is H.264, which the transcoder cannot decode,
            // as the message check shows.
            var recording = device.AddRecording("SD_DISK", 1, Day.AddHours(12), Day.AddHours(12).AddMinutes(1), "ACC_Continuous", 640, 360, 10);

            var undecodable = await Assert.ThrowsAsync<TranscodeStreamException>(() =>
                transcoder.GetImagesAsync(camera, recording.Id, Day.AddHours(12).AddSeconds(10), Day.AddHours(12).AddSeconds(18)));
            Assert.Contains("h264", undecodable.Message);

            // With the disk unmounted, the failure becomes a read error instead of a decode error.
            device.SetDisk("SD_DISK", "unmounted", "fat32");
            var unreadable = await Assert.ThrowsAsync<TranscodeStreamException>(() =>
                transcoder.GetImagesAsync(camera, recording.Id, Day.AddHours(12).AddSeconds(10), Day.AddHours(12).AddSeconds(18)));
            Assert.StartsWith("The recording could not be read", unreadable.Message);
        }
    }
}
