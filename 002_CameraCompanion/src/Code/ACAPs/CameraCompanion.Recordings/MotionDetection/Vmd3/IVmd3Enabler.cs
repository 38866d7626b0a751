/*
 * Async, cancellable request to enable Vmd3 across a device's sources, reporting the result as a
 * CameraApplicationStatus.
 */
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Vapix;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

internal interface IVmd3Enabler
{
    Task<CameraApplicationStatus> EnableVmd3OnAllSourcesAsync(VapixDevice device, CancellationToken ct);
}
