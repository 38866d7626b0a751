/*
 * Resolves an already built SRV Request into an SrvRecordResult, asynchronously and with
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal interface IRecordResolver
    {
        Task<SrvRecordResult> ResolveSrvRecordAsync(Request srvRequest, CancellationToken ct);
    }
}
