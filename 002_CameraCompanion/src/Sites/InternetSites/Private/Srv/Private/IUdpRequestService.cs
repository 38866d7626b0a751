/*
 * Takes the built Request and the host name and returns a bare SrvRecord; its signature matches
 * ITcpRequestService.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal interface IUdpRequestService
    {
        Task<SrvRecord> MakeSrvRecordRequestAsync(Request request, string hostName, CancellationToken ct);
    }
}
