// Stand-in for the maker's library Telvonex.RemoteAccess (Telvonex.RemoteAccess.Backup): asks the maker's remote access relay
// service to have a remotely connected camera's Remote Access ACAP back up its configuration. The relay service is a server
// that is not rebuilt: no request reaches a camera through it, so this logs the request and answers that it was not made.
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace Telvonex.RemoteAccess.Backup
{
    public interface IRemoteAccessBackupService
    {
        Task<bool> BackupRequestAsync(string serialNumber, CancellationToken ct);
    }

    public class RemoteAccessBackupService : IRemoteAccessBackupService
    {
        public Task<bool> BackupRequestAsync(string serialNumber, CancellationToken ct)
        {
            Log.Info("The remote access relay service is not played here: no backup request is relayed to {0}", serialNumber);
            return Task.FromResult(false);
        }
    }
}
