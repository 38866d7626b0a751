/*
 * Gathers per-camera recording searches into schedules. The searches arrive as tasks keyed by
 * CameraId, together with a search interval. It lists all camera ids and the available schedules,
 * and TryGetSchedule returns a nullable ISchedule, so callers must handle null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling;

public interface IScheduleAggregator
{
    event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

    IList<CameraId> AllCameraIds { get; }
    IList<ISchedule> AvailableSchedules { get; }

    void AddSearchTasks(
        IDictionary<CameraId, Task<RecordingSearchResult>> searchTasks, 
        DateTimeInterval searchInterval);

    ISchedule? TryGetSchedule(CameraId cameraId);
}
