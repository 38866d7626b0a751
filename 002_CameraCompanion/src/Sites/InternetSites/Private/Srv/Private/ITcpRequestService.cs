/*
 * Takes the built Request and the host name and returns a bare SrvRecord; its signature matches
 * IUdpRequestService.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal interface ITcpRequestService
    {
        Task<SrvRecord> MakeSrvRecordRequestAsync(Request request, string hostName, CancellationToken ct);
    }
}
