/*
 * A single async, cancellable operation that upgrades a camera to Vmd3.
 */
using System.Threading;
using System.Threading.Tasks;

using CameraCompanion.Cameras;
using Telvonex.Vapix;

namespace CameraCompanion.Recordings.MotionDetection;

public interface IVmdUpgrader
{
    Task UpgradeToVmd3Async(VapixCamera camera, CancellationToken ct);
}
