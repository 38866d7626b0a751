// Stand-in for the maker's library Telvonex.Vapix: what a search of a camera's recordings asks for.
using System;

namespace Telvonex.Vapix.Recordings
{
    public class SearchOptions
    {
        public SearchOptions(DateTime? startTime, DateTime? stopTime, string diskId, int? maxNumberOfResults, string recordingId, bool sortAscending)
        {
            StartTime = startTime;
            StopTime = stopTime;
            DiskId = diskId;
            MaxNumberOfResults = maxNumberOfResults;
            RecordingId = recordingId;
            SortAscending = sortAscending;
        }

        public DateTime? StartTime { get; private set; }

        public DateTime? StopTime { get; private set; }

        public string DiskId { get; private set; }

        public int? MaxNumberOfResults { get; private set; }

        public string RecordingId { get; private set; }

        public bool SortAscending { get; private set; }
    }
}
