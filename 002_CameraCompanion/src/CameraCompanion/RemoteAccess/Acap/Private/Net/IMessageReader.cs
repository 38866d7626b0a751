/*
 * Reads a SetupResponse from a setup stream, with a cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IMessageReader
    {
        Task<SetupResponse> ReadAsync(IStreamWrapper stream, CancellationToken ct);
    }
}
