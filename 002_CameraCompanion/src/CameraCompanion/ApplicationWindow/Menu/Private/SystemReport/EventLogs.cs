/*
 * Backs up the Application and System Windows event logs into files in a given directory.
 * BackupEventLogsAsync runs the work on a thread pool task. It logs invalid operation, access and
 * I/O failures instead of rethrowing them, and no error file is produced. Each log is opened,
 * backed up and closed in turn, Application first.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

	internal class EventLogs : IEventLogs
    {
        private const string AppEventFileName = "AppEvent.Evt";
        private const string AppEventKeyName = "Application";
        private const string SysEventFileName = "SysEvent.Evt";
        private const string SystemEventKeyName = "System";

        public async Task BackupEventLogsAsync(string backupPath, CancellationToken ct)
        {
            try
            {
                await Task.Run(() => BackupEventLogs(backupPath, ct), ct);
                Log.Info("Creating event log done.");
            }
            catch (InvalidOperationException ex)
            {
                Log.Error("Backing up event logs failed: {0}", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("Backing up event logs failed: {0}", ex);
            }
            catch (IOException ex)
            {
                Log.Error("Backing up event logs failed: {0}", ex);
            }
        }

        private static void BackupEventLogs(string backupPath, CancellationToken ct)
        {
            Parameter.RequiresNotNull(backupPath, "backupPath");
            ct.ThrowIfCancellationRequested();

            Log.Info("Backing up event logs: {0}", backupPath);
            // The directory is created up front because each backup writes its file directly into
            // it.
            if (backupPath != null && !Directory.Exists(backupPath))
            {
                Directory.CreateDirectory(backupPath);
            }

            // If the Application backup throws, the System log is never attempted.
            BackupEventLog(AppEventKeyName, AppEventFileName, backupPath, ct);
            BackupEventLog(SystemEventKeyName, SysEventFileName, backupPath, ct);
        }

        private static void BackupEventLog(string eventLogKeyName, string outputFileName, string backupPath, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            // A null server name targets the local machine. A zero handle means the log could not
            // be opened and becomes an IOException, which BackupEventLogsAsync logs.
            var eventLogHandle = NativeMethods.OpenEventLog(null, eventLogKeyName);
            if (eventLogHandle != IntPtr.Zero)
            {
                NativeMethods.BackupEventLog(eventLogHandle, Path.Combine(backupPath, outputFileName));
                NativeMethods.CloseEventLog(eventLogHandle);
            }
            else
            {
                throw new IOException("Unable to open event Log.");
            }
        }
    }
}
