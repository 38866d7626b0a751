/*
 * Performs salt configuration over a setup stream, with a cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface ISaltConfigurationService
    {
        Task ConfigureAsync(IStreamWrapper stream, CancellationToken ct);
    }
}
