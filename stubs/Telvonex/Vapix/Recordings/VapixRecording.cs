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

        public string RecordingId { get; private set; }

        public string DiskId { get; private set; }

        public DateTime? StartTime { get; private set; }

        public DateTime? StopTime { get; private set; }
    }
}
