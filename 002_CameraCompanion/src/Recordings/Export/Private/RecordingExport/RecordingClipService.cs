using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    /// <summary>
    /// Finds the recording clips of a camera that an export of an interval takes: the high quality clips of the camera's
    /// current schedule (the recordings searched for the timeline), cut to the interval.
    /// </summary>
    internal class RecordingClipService : IRecordingClipService
    {
        private readonly IScheduleAggregator scheduleAggregator;

        public RecordingClipService(IScheduleAggregator scheduleAggregator)
        {
            Parameter.RequiresNotNull(scheduleAggregator, nameof(scheduleAggregator));
            this.scheduleAggregator = scheduleAggregator;
        }

        public bool CanExport(CameraId cameraId, DateTimeInterval exportInterval)
        {
            return GetExportClipsWithinInterval(cameraId, exportInterval).Any();
        }

        public IEnumerable<RecordingClip> GetExportClipsWithinInterval(CameraId cameraId, DateTimeInterval exportInterval)
        {
            if (exportInterval == null)
            {
                return Enumerable.Empty<RecordingClip>();
            }

            var schedule = scheduleAggregator.TryGetSchedule(cameraId);
            if (schedule == null)
            {
                return Enumerable.Empty<RecordingClip>();
            }

            return schedule.GetHighRecordingsWithinInterval(exportInterval).ToList();
        }
    }
}
