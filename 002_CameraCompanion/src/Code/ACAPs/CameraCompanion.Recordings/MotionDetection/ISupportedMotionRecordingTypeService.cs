/*
 * Asks a VapixCamera asynchronously which motion RecordingType it supports. This call takes no
 * CancellationToken, so it cannot be cancelled from outside.
 */
using System.Threading.Tasks;

using CameraCompanion.Cameras;
using Telvonex.Vapix;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.MotionDetection;

public interface ISupportedMotionRecordingTypeService
{
    Task<RecordingType> GetSupportedMotionRecordingTypeAsync(VapixCamera device);
}
