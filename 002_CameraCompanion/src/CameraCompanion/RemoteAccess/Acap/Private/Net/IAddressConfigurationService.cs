/*
 * Performs address configuration over a given setup stream, with a cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IAddressConfigurationService
    {
        Task ConfigureAsync(IStreamWrapper stream, CancellationToken ct);
    }
}
