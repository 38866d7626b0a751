/*
 * Async, cancellable read and update of a device's Vmd2Configuration. Unlike the Vmd3 service,
 * both calls take a VapixDevice.
 */
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Vapix;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2;

internal interface IVmd2ConfigurationService
{
    Task<Vmd2Configuration> GetConfigurationAsync(VapixDevice device, CancellationToken ct);

    Task UpdateConfigurationAsync(
        VapixDevice device,
        Vmd2Configuration configuration,
        CancellationToken ct
    );
}
