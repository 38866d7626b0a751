/*
 * Checks whether a camera's recordings can be exported for a time interval, and returns that
 * camera's recording clips within the interval. Both calls take the camera id and the interval in
 * the same form.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    internal interface IRecordingClipService
    {
        bool CanExport(CameraId cameraId, DateTimeInterval exportInterval);
        
        IEnumerable<RecordingClip> GetExportClipsWithinInterval(CameraId cameraId,
            DateTimeInterval exportInterval);
    }
}
