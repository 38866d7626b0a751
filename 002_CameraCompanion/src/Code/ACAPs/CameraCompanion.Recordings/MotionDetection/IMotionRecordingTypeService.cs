/*
 * Two async, cancellable lookups of a camera's video motion RecordingType: one for the current
 * type and one without that qualifier.
 */
using System.Threading;
using System.Threading.Tasks;

using CameraCompanion.Cameras;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.MotionDetection;

public interface IMotionRecordingTypeService
{
    Task<RecordingType> GetCurrentVideoMotionRecordingTypeAsync(Camera camera, CancellationToken ct);
    Task<RecordingType> GetVideoMotionRecordingTypeAsync(Camera camera, CancellationToken ct);
}
