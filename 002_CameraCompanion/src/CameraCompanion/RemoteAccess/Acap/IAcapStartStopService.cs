/*
 * Starts or stops the ACAP on a device, and each call returns an AcapStatus.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    using Telvonex.Vapix;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAcapStartStopService
    {
        Task<AcapStatus> StartAsync(VapixDevice device, CancellationToken ct);

        Task<AcapStatus> StopAsync(VapixDevice device, CancellationToken ct);
    }
}
