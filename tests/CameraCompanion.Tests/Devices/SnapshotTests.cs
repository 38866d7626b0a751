/*
 * Asks the snapshot service for a JPEG of a camera's second video source at a size between two of
 * its resolutions, and checks the size written in the JPEG's frame header. JpegSize walks the JPEG
 * marker segments from the start-of-image marker up to the start-of-frame segment to find that
 * size.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class SnapshotTests
    {
        [Fact]
        public async Task SnapshotIsAJpegOfTheVideoSourceAtItsResolutionClosestToTheDesiredOne()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                // 600x450 lies between 640x480 and 800x600; the test expects 640x480, which is 40
                // pixels off in width against 200 for 800x600.
                var camera = network.Device("5CF2A0100003");

                // The second sensor has 800x600, 640x480, 320x240 and 160x120.
                var stream = await program.Resolve<ISnapshotService>().GetSnapshotAsync(
                    camera.Address, camera.Port, camera.AdminCredentials, 1, true, CancellationToken.None, new Resolution(600, 450));

                var jpeg = new MemoryStream();
                await stream.CopyToAsync(jpeg);
                Assert.Equal(new[] { 640, 480 }, JpegSize(jpeg.ToArray()));
            }
        }

        /// <summary>
        /// The width and height in the frame header of a JPEG (start of image, then segments up to a start of frame).
        /// </summary>
        private static int[] JpegSize(byte[] jpeg)
        {
            Assert.True(jpeg.Length > 4 && jpeg[0] == 0xFF && jpeg[1] == 0xD8, "not a JPEG");
            Assert.True(jpeg[jpeg.Length - 2] == 0xFF && jpeg[jpeg.Length - 1] == 0xD9, "JPEG not ended");
            var position = 2;
            // Skips segments until a start-of-frame marker from 0xFFC0 to 0xFFC2; a segment's
            // length is the big-endian 16-bit value after its marker and counts its own two bytes
            // but not the marker, hence the extra 2.
            while (jpeg[position] == 0xFF && (jpeg[position + 1] < 0xC0 || jpeg[position + 1] > 0xC2))
            {
                position += 2 + (jpeg[position + 2] << 8 | jpeg[position + 3]);
            }

            Assert.Equal(0xFF, jpeg[position]);
            // After the marker and length, the frame header holds precision, then height, then
            // width; the result is width then height, so height bytes 0x01 0xE0 give 1 << 8 | 224
            // = 480.
            return new[] { jpeg[position + 7] << 8 | jpeg[position + 8], jpeg[position + 5] << 8 | jpeg[position + 6] };
        }
    }
}
