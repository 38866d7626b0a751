// Stand-in for the maker's library Telvonex.MediaStreaming: the wire form of media frames, as the stand-ins send them
// (the camera's tunnelled stream and the program's streaming sessions alike). Each frame: 1 byte major format, 1 byte
// flags (1: sync point, 2: preroll), 8 bytes start time (UTC ticks), 4 bytes data length, then the data; little-endian.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.MediaStreaming
{
    public static class MediaFrameFormat
    {
        public const string ContentType = "application/x-telvonex-media";

        public const int HeaderLength = 14;

        public static byte[] ToByteArray(MediaFrame frame)
        {
            var data = frame.GetData();
            var bytes = new byte[HeaderLength + data.Length];
            bytes[0] = (byte)frame.MajorFormat;
            bytes[1] = (byte)((frame.IsSyncPoint ? 1 : 0) | (frame.IsPreroll ? 2 : 0));
            BitConverter.TryWriteBytes(new Span<byte>(bytes, 2, 8), frame.StartTime.Ticks);
            BitConverter.TryWriteBytes(new Span<byte>(bytes, 10, 4), data.Length);
            Array.Copy(data, 0, bytes, HeaderLength, data.Length);
            return bytes;
        }

        // Reads the next frame, or null at the end of the stream.
        public static async Task<MediaFrame> ReadAsync(Stream stream, CancellationToken ct)
        {
            var header = new byte[HeaderLength];
            if (!await ReadExactlyAsync(stream, header, ct))
            {
                return null;
            }

            var length = BitConverter.ToInt32(header, 10);
            if (length < 0 || length > 64 * 1024 * 1024)
            {
                throw new MediaRuntimeException("Unreadable media frame.");
            }

            var data = new byte[length];
            if (!await ReadExactlyAsync(stream, data, ct))
            {
                throw new MediaRuntimeException("The stream ended inside a frame.");
            }

            var format = (MajorFormat)header[0];
            var time = new DateTime(BitConverter.ToInt64(header, 2), DateTimeKind.Utc);
            var frame = format == MajorFormat.MediaType
                ? new MediaTypeFrame(TelvonexMediaTypeArray.Parse(data))
                : format == MajorFormat.Video && (header[1] & 1) != 0 && IsJpeg(data)
                    ? new JpegFrame(time, data)
                    : new MediaFrame(format, time, (header[1] & 1) != 0, data);
            frame.IsPreroll = (header[1] & 2) != 0;
            return frame;
        }

        private static bool IsJpeg(byte[] data)
        {
            return data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
        }

        private static async Task<bool> ReadExactlyAsync(Stream stream, byte[] buffer, CancellationToken ct)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = await stream.ReadAsync(buffer.AsMemory(read), ct);
                if (count == 0)
                {
                    if (read == 0)
                    {
                        return false;
                    }

                    throw new MediaRuntimeException("The stream ended inside a frame.");
                }

                read += count;
            }

            return true;
        }
    }
}
