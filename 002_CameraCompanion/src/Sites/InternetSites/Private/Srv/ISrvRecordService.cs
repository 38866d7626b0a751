/*
 * Declares an asynchronous, cancellable SRV record lookup by host name that returns an
 * SrvRecordResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv
{
    internal interface ISrvRecordService
    {
        Task<SrvRecordResult> GetSrvRecordAsync(string hostName, CancellationToken ct);
    }
}
