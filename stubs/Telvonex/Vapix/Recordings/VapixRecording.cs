// Stand-in for the maker's library Telvonex.Vapix: one recording as a camera lists it.
using System;

namespace Telvonex.Vapix.Recordings
{
    public class VapixRecording
    {
        public VapixRecording(string recordingId, string diskId, DateTime? startTime, DateTime? stopTime)
        {
            RecordingId = recordingId;
            DiskId = diskId;
            StartTime = startTime;
            StopTime = stopTime;
        }

        public VapixRecording(string recordingId, string diskId, DateTime? startTime, DateTime? stopTime, DateTimeOffset? startTimeLocal,
            string eventId, RecordingStatus status, bool locked, int width, int height, float frameRate)
            : this(recordingId, diskId, startTime, stopTime)
        {
            StartTimeLocal = startTimeLocal;
            EventId = eventId;
            Status = status;
            Locked = locked;
            Width = width;
            Height = height;
            FrameRate = frameRate;
        }

        public string RecordingId { get; private set; }

        public string DiskId { get; private set; }

        /// <summary>The start (UTC).</summary>
        public DateTime? StartTime { get; private set; }

        /// <summary>The stop (UTC); null while the camera is still recording.</summary>
        public DateTime? StopTime { get; private set; }

        /// <summary>The start in the camera's own time zone.</summary>
        public DateTimeOffset? StartTimeLocal { get; private set; }

        /// <summary>The name of the action rule that made the recording.</summary>
        public string EventId { get; private set; }

        public RecordingStatus Status { get; private set; }

        public bool Locked { get; private set; }

        /// <summary>The video's width and height in pixels and its frame rate (frames per second).</summary>
        public int Width { get; private set; }

        public int Height { get; private set; }

        public float FrameRate { get; private set; }
    }
}
