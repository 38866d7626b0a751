using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// The computer's event logs.
    /// </summary>
    public interface IEventLogs
    {
        /// <summary>
        /// Backs up the application and system event logs into the folder <paramref name="backupPath"/>.
        /// </summary>
        Task BackupEventLogsAsync(string backupPath, CancellationToken ct);
    }
}
