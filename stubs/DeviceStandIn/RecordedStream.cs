// Stand-in for an IP camera's playback of a recording (the RTSP stream of /telvonex-media/media.amp?recordingid=,
// tunnelled in HTTP): the recording's frames from a position, in the wire form of MediaStream.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    /// <summary>
    /// media.amp?recordingid=ID[&amp;pull=1] with the RTSP Range header "clock=yyyyMMddTHHmmss.fffZ-[stop]" (UTC): the
    /// recording's video from the sync point at or before the range's start (the recording's start without a range) to its
    /// stop or the recording's end. The stream starts with its media type ("video codec width height", the recording's
    /// encoding) and video information, then the recorded frames, one per 1/fps second of the recording stamped with the
    /// time they were recorded: a JPEG of the camera's colour (each a sync point) when it was recorded in jpeg, otherwise a
    /// sync point each second and a payload naming the recording and frame (the stand-in encodes no H.264). Without pull=1 it is
    /// sent in real time; with pull=1 as fast as the client reads it. A recording still being made is followed as it grows.
    /// A recording that is not on a mounted disk is not found (404); an unreadable range is refused (400).
    /// </summary>
    internal static class RecordedStream
    {
        private static readonly string[] ClockFormats = { "yyyyMMdd'T'HHmmss.fff'Z'", "yyyyMMdd'T'HHmmss'Z'" };

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var recordingId = request.QueryValue("recordingid");
            var recording = device.AvailableRecordings().FirstOrDefault(r => r.Id == recordingId);
            if (recording == null)
            {
                return HttpResponse.NotFound();
            }

            DateTime? start = null;
            DateTime? stop = null;
            var range = request.Header("Range");
            if (range != null && !TryParseRange(range, out start, out stop))
            {
                return HttpResponse.BadRequest("# Error: unreadable range " + range);
            }

            var pull = request.QueryValue("pull") == "1";
            var stream = new Playback(device, recording, start ?? recording.StartTime, stop, pull);
            return new HttpResponse(200, "OK", MediaStream.ContentType, new byte[0]) { StreamedBody = stream.WriteAsync };
        }

        private static bool TryParseRange(string range, out DateTime? start, out DateTime? stop)
        {
            start = null;
            stop = null;
            if (!range.StartsWith("clock=", StringComparison.Ordinal))
            {
                return false;
            }

            var times = range.Substring("clock=".Length).Split('-');
            if (times.Length != 2 || !TryParseClock(times[0], out var startTime))
            {
                return false;
            }

            start = startTime;
            if (times[1].Length > 0)
            {
                if (!TryParseClock(times[1], out var stopTime))
                {
                    return false;
                }

                stop = stopTime;
            }

            return true;
        }

        private static bool TryParseClock(string value, out DateTime time)
        {
            return DateTime.TryParseExact(value, ClockFormats, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time);
        }

        private sealed class Playback
        {
            private readonly StandInDevice device;
            private readonly StandInRecording recording;
            private readonly DateTime start;
            private readonly DateTime? stop;
            private readonly bool pull;

            public Playback(StandInDevice device, StandInRecording recording, DateTime start, DateTime? stop, bool pull)
            {
                this.device = device;
                this.recording = recording;
                this.start = start;
                this.stop = stop;
                this.pull = pull;
            }

            public async Task WriteAsync(Stream stream, CancellationToken ct)
            {
                var fps = Math.Max(1, recording.FrameRate);
                var interval = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / fps);

                // From the sync point (each second of the recording) at or before the start.
                var fromStart = start < recording.StartTime ? TimeSpan.Zero : start - recording.StartTime;
                var frame = fromStart.Ticks / TimeSpan.TicksPerSecond * fps;

                var firstTime = FrameTime(frame, fps);
                await WriteFrameAsync(stream, 4, true, firstTime, Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture, "video {0} {1} {2}", recording.Codec, recording.Width, recording.Height)), ct);
                var jpeg = recording.Codec == "jpeg" ? JpegEncoder.Encode(recording.Width, recording.Height, device.SnapshotColor) : null;
                var identity = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
                await WriteFrameAsync(stream, 5, true, firstTime, identity.SelectMany(BitConverter.GetBytes).ToArray(), ct);

                var started = DateTime.UtcNow;
                for (; ; frame++)
                {
                    var time = FrameTime(frame, fps);
                    if (stop.HasValue && time > stop.Value)
                    {
                        return;
                    }

                    var end = recording.StopTime ?? Current().StopTime;
                    if (end.HasValue && time >= end.Value)
                    {
                        return;
                    }

                    // Real time: the frame leaves when its time has come since the first; a recording being made grows with the clock.
                    var due = pull ? DateTime.MinValue : started + (time - firstTime);
                    while (DateTime.UtcNow < due || (!end.HasValue && device.UtcTime < time))
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(Math.Max(1, Math.Min(interval.TotalMilliseconds, 100))), ct);
                        end = Current().StopTime;
                        if (end.HasValue && time >= end.Value)
                        {
                            return;
                        }
                    }

                    var data = jpeg ?? Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0} {1} recording {2} frame {3}",
                        recording.Codec, device.SerialNumber, recording.Id, frame));
                    await WriteFrameAsync(stream, 1, jpeg != null || frame % fps == 0, time, data, ct);
                }
            }

            // Frame N of the recording was recorded N/fps seconds after its start.
            private DateTime FrameTime(long frame, int fps)
            {
                return recording.StartTime + TimeSpan.FromTicks(frame * TimeSpan.TicksPerSecond / fps);
            }

            // The recording as the camera has it now (one being made may have stopped).
            private StandInRecording Current()
            {
                return device.Recordings.FirstOrDefault(r => r.Id == recording.Id) ?? recording;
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
