// Stand-in for the maker's library Telvonex.MediaStreaming: media frames, their kinds and media types, and the filter contract.
// A frame travels between filters as an object and over a connection in the stand-in's wire form (MediaFrameFormat).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Telvonex.MediaStreaming
{
    public enum MajorFormat
    {
        Video = 1,
        Audio = 2,
        Data = 3,
        MediaType = 4,
        VideoInfo = 5,
        StreamInfo = 6,
        EndOfStream = 7,
        H264 = 8,
    }

    public class MediaFrame
    {
        private readonly byte[] data;

        public MediaFrame(MajorFormat majorFormat, DateTime startTime, bool isSyncPoint, byte[] data)
        {
            MajorFormat = majorFormat;
            StartTime = startTime;
            IsSyncPoint = isSyncPoint;
            this.data = data ?? new byte[0];
        }

        public MajorFormat MajorFormat { get; }

        // The time the frame was taken (UTC), as the camera stamps it.
        public DateTime StartTime { get; }

        public bool IsSyncPoint { get; }

        // Set on frames before the requested start of a playback: decoded, not shown.
        public bool IsPreroll { get; set; }

        public byte[] GetData()
        {
            return data;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} frame at {1:o}, {2} bytes{3}", MajorFormat, StartTime, data.Length, IsSyncPoint ? ", sync point" : string.Empty);
        }
    }

    // A video frame that holds a JPEG image.
    public class JpegFrame : MediaFrame
    {
        public JpegFrame(DateTime startTime, byte[] jpeg)
            : base(MajorFormat.Video, startTime, true, jpeg)
        {
        }

        public DateTime Timestamp => StartTime;

        public byte[] GetImageData()
        {
            return GetData();
        }
    }

    public class MediaTypeFrame : MediaFrame
    {
        public MediaTypeFrame(TelvonexMediaTypeArray mediaTypes)
            : base(MajorFormat.MediaType, DateTime.MinValue, true, mediaTypes.ToByteArray())
        {
            MediaTypes = mediaTypes;
        }

        public TelvonexMediaTypeArray MediaTypes { get; }
    }

    // One stream's media type: "video h264 640 360" or "audio aac".
    public class TelvonexMediaType
    {
        public TelvonexMediaType(MajorFormat majorFormat, string subtype, int width = 0, int height = 0)
        {
            MajorFormat = majorFormat;
            Subtype = subtype;
            Width = width;
            Height = height;
        }

        public MajorFormat MajorFormat { get; }

        // The encoding: h264, jpeg, mpeg4, aac...
        public string Subtype { get; }

        public int Width { get; }

        public int Height { get; }

        public static TelvonexMediaType Parse(string text)
        {
            var parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                throw new MediaException("Unreadable media type: " + text);
            }

            var format = parts[0] == "video" ? MajorFormat.Video : parts[0] == "audio" ? MajorFormat.Audio : MajorFormat.Data;
            int width = parts.Length > 3 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : 0;
            int height = parts.Length > 3 ? int.Parse(parts[3], CultureInfo.InvariantCulture) : 0;
            return new TelvonexMediaType(format, parts[1], width, height);
        }

        public override string ToString()
        {
            var kind = MajorFormat == MajorFormat.Video ? "video" : MajorFormat == MajorFormat.Audio ? "audio" : "data";
            return MajorFormat == MajorFormat.Video
                ? string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", kind, Subtype, Width, Height)
                : kind + " " + Subtype;
        }
    }

    // The media types of a stream, one line each.
    public class TelvonexMediaTypeArray
    {
        private readonly List<TelvonexMediaType> mediaTypes;

        public TelvonexMediaTypeArray(params TelvonexMediaType[] mediaTypes)
        {
            this.mediaTypes = mediaTypes.Where(type => type != null).ToList();
        }

        public IReadOnlyList<TelvonexMediaType> MediaTypes => mediaTypes;

        public TelvonexMediaType VideoMediaType => mediaTypes.FirstOrDefault(type => type.MajorFormat == MajorFormat.Video);

        public TelvonexMediaType AudioMediaType => mediaTypes.FirstOrDefault(type => type.MajorFormat == MajorFormat.Audio);

        public static TelvonexMediaTypeArray Parse(byte[] data)
        {
            var lines = Encoding.UTF8.GetString(data).Split('\n', StringSplitOptions.RemoveEmptyEntries);
            return new TelvonexMediaTypeArray(lines.Select(TelvonexMediaType.Parse).ToArray());
        }

        public byte[] ToByteArray()
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", mediaTypes));
        }
    }

    public interface IMediaFrameWriteFilter
    {
        void Start();

        void Stop();

        void Write(MediaFrame mediaFrame);
    }
}
