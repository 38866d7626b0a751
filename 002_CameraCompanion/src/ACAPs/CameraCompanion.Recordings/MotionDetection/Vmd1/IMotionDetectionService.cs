/*
 * Reads and writes Vmd1 motion detection on a camera. It can fetch the default window, fetch it or
 * add it, write a single window, and get or set a whole Vmd1Configuration. Every call is async and
 * takes a CancellationToken, so callers can abandon slow camera round trips.
 */
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Vapix;

using CameraCompanion.Cameras;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;

namespace CameraCompanion.Recordings.MotionDetection.Vmd1;

internal interface IMotionDetectionService
{
    Task<MotionDetectionWindow> GetDefaultMotionDetectionWindowAsync(VapixCamera device, CancellationToken ct);

    Task<MotionDetectionWindow> GetOrAddDefaultMotionDetectionWindowAsync(
        VapixCamera device,
        CancellationToken ct
    );

    Task SetMotionDetectionWindowAsync(
        VapixDevice device,
        MotionDetectionWindow motionDetectionWindow,
        CancellationToken ct
    );

    Task<Vmd1Configuration> GetVmdConfigurationAsync(Camera camera, CancellationToken ct);
    Task SetVmdConfigurationAsync(Camera camera, Vmd1Configuration settings, CancellationToken ct);
}
