/*
 * Writes a SetupRequest to a setup stream, with a cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IMessageWriter
    {
        Task WriteAsync(SetupRequest request, IStreamWrapper stream, CancellationToken ct);
    }
}
