/*
 * Loads and saves the Vmd3 configuration asynchronously with cancellation. One
 * GetConfigurationAsync overload returns a Vmd3Configuration for a VapixCamera; the other returns
 * a string for a VapixDevice. UpdateConfigurationAsync writes a Vmd3Configuration back to a
 * VapixCamera.
 */
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Vapix;

using CameraCompanion.Cameras;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

namespace CameraCompanion.Recordings.MotionDetection.Vmd3;

internal interface IVmd3ConfigurationService
{
    Task<Vmd3Configuration> GetConfigurationAsync(VapixCamera camera, CancellationToken ct);

    Task<string> GetConfigurationAsync(
        VapixDevice device,
        CancellationToken ct
    );

    Task UpdateConfigurationAsync(
        VapixCamera camera,
        Vmd3Configuration configuration,
        CancellationToken ct
    );
}
