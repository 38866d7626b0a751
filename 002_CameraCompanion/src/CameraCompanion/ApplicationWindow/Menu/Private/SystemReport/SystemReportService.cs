/*
 * Gathers the report parts in a new temporary folder whose name ends in a Guid. It starts every
 * part at once (three command lines, DxDiag, the event log backup and, if asked, one part per
 * camera) and waits for all of them. It then zips that folder, together with the program's debug
 * log folder under Logs, to the given path. Each part goes through RunPartAsync, so an ordinary
 * failure of a part becomes an .error file. Cancellation is not turned into an .error file and
 * ends the whole report. The temporary folder is deleted in every outcome.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Ionic.Zip;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using CameraCompanion.ApplicationStartup;
    using CameraCompanion.ApplicationWindow.Menu.Private.SystemReport.ZipArchive;
    using CameraCompanion.Cameras;

    using global::Common.FileSystem;
    using global::Common.Settings;

    /// <summary>
    /// Writes the system report: each camera's server report (folder Cameras), the computer's reports and event logs
    /// (folder Computer) and the program's logs (folder Logs), gathered in a temporary folder and saved as one zip file.
    /// A part that fails leaves a file saying why in place of its report; the rest of the report is still written.
    /// </summary>
    internal class SystemReportService : ISystemReportService
    {
        private const string CamerasDirectory = "Cameras";
        private const string ComputerDirectory = "Computer";
        private const string EventLogsDirectory = "EventLogs";
        private const string LogsDirectory = "Logs";
        /// <summary>
        /// This replaces the extension of a part's output path. For example, Computer\IpConfig.txt
        /// becomes Computer\IpConfig.error, and the extensionless Computer\EventLogs becomes
        /// Computer\EventLogs.error.
        /// </summary>
        private const string ErrorExtension = ".error";

        /// <summary>
        /// Each entry gives the report name, the program, its arguments (systeminfo gets none) and
        /// the output file name inside the Computer folder.
        /// </summary>
        private static readonly CommandLine[] CommandLines =
        {
            new CommandLine("IP configuration", "ipconfig", "/all", "IpConfig.txt"),
            new CommandLine("System information", "systeminfo", string.Empty, "SystemInfo.txt"),
            new CommandLine("Task list", "tasklist", "/v", "TaskList.txt")
        };

        private readonly ICameraService cameraService;
        private readonly ICameraServerReport cameraServerReport;
        private readonly ICommandLineReport commandLineReport;
        private readonly IDxDiagReport dxDiagReport;
        private readonly IEventLogs eventLogs;
        /// <summary>
        /// Invoked once per report, only after all parts have finished, just before the files are
        /// zipped.
        /// </summary>
        private readonly Func<IZipArchiveWriter> zipArchiveWriterProvider;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IApplicationDataPath applicationDataPath;

        public SystemReportService(
            ICameraService cameraService,
            ICameraServerReport cameraServerReport,
            ICommandLineReport commandLineReport,
            IDxDiagReport dxDiagReport,
            IEventLogs eventLogs,
            Func<IZipArchiveWriter> zipArchiveWriterProvider,
            IFileSystemOperations fileSystemOperations,
            IApplicationDataPath applicationDataPath)
        {
            this.cameraService = cameraService;
            this.cameraServerReport = cameraServerReport;
            this.commandLineReport = commandLineReport;
            this.dxDiagReport = dxDiagReport;
            this.eventLogs = eventLogs;
            this.zipArchiveWriterProvider = zipArchiveWriterProvider;
            this.fileSystemOperations = fileSystemOperations;
            this.applicationDataPath = applicationDataPath;
        }

        public async Task<bool> GenerateSystemReportAsync(string filePath, CancellationToken ct, bool includeCameraReports)
        {
            // An empty or whitespace target path is rejected before any folder is made.
            Parameter.RequiresNotNullOrWhiteSpace(filePath, "filePath");

            // The "N" format gives 32 hex digits without hyphens, so each call works in its own
            // folder even when reports overlap.
            var reportDirectory = Path.Combine(Path.GetTempPath(), "CameraCompanionSystemReport_" + Guid.NewGuid().ToString("N"));
            Log.Info("Generating system report {0} in {1}", filePath, reportDirectory);
            try
            {
                // When the folder cannot be created, no part runs and false is returned. The
                // finally block still tries to delete the folder.
                if (!this.fileSystemOperations.CreateDirectoryIfNotExists(reportDirectory))
                {
                    Log.Error("System report failed: could not create directory {0}", reportDirectory);
                    return false;
                }

                var computerDirectory = Path.Combine(reportDirectory, ComputerDirectory);
                // ToList runs the Select at once, and an async method starts when it is called. So
                // the command-line parts are already running while the remaining parts are added.
                var parts = CommandLines
                    .Select(command => this.RunPartAsync(
                        command.ReportName,
                        Path.Combine(computerDirectory, command.FileName),
                        () => this.commandLineReport.CreateReportAsync(command.ReportName, command.Command, command.Arguments, Path.Combine(computerDirectory, command.FileName), ct)))
                    .ToList();
                parts.Add(this.RunPartAsync("DxDiag", Path.Combine(computerDirectory, "DxDiag.txt"), () => this.dxDiagReport.CreateReportAsync(Path.Combine(computerDirectory, "DxDiag.txt"), ct)));
                // The output path here is a folder, so a failure leaves EventLogs.error next to it
                // in Computer.
                parts.Add(this.RunPartAsync("Event logs", Path.Combine(computerDirectory, EventLogsDirectory), () => this.eventLogs.BackupEventLogsAsync(Path.Combine(computerDirectory, EventLogsDirectory), ct)));

                if (includeCameraReports)
                {
                    var camerasDirectory = Path.Combine(reportDirectory, CamerasDirectory);
                    // The camera list is read once, here. The per-camera path only names the error
                    // file, while the report itself is given the Cameras folder.
                    parts.AddRange(this.cameraService.Cameras.Select(camera => this.RunPartAsync(
                        "Camera " + camera,
                        Path.Combine(camerasDirectory, "Camera_" + camera.SerialNumber),
                        () => this.cameraServerReport.CreateReportAsync(camera, camerasDirectory, ct))));
                }

                // RunPartAsync catches part failures other than cancellation, so this await mostly
                // rethrows an OperationCanceledException. None of the catch blocks below handles
                // that, so it reaches the caller after the folder is deleted.
                await Task.WhenAll(parts);
                // Parts may finish without noticing the token. This stops a cancel requested
                // during the wait before any zipping starts.
                ct.ThrowIfCancellationRequested();

                var zipArchiveWriter = this.zipArchiveWriterProvider();
                zipArchiveWriter.AddFilesFromDirectory(reportDirectory);
                var logsDirectory = Path.Combine(this.applicationDataPath.Value, LoggingConfigurator.DebugLogsFolderName);
                if (this.fileSystemOperations.DirectoryExists(logsDirectory))
                {
                    // The second argument names the folder inside the zip, keeping the program's
                    // logs apart from the gathered report files.
                    zipArchiveWriter.AddFilesFromDirectory(logsDirectory, LogsDirectory);
                }
                else
                {
                    Log.Warn("No logs to add to the system report in {0}", logsDirectory);
                }

                // The zip is written only after every part has finished or left its .error file.
                await zipArchiveWriter.SaveAsync(filePath);
                Log.Info("System report saved: {0}", filePath);
                return true;
            }
            catch (IOException ex)
            {
                Log.Error("System report failed: {0}", ex);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("System report failed: {0}", ex);
                return false;
            }
            catch (ZipException ex)
            {
                Log.Error("System report failed: {0}", ex);
                return false;
            }
            finally
            {
                // This runs on success, on a handled failure and on cancellation alike, so no
                // temporary folder is left behind.
                DeleteReportDirectory(reportDirectory);
            }
        }

        /// <summary>
        /// Runs a part of the report. A part that fails in a way of its own (on a computer that lacks what it runs) is logged
        /// and leaves a file saying why in place of <paramref name="outputPath"/>, ending in .error.
        /// </summary>
        private async Task RunPartAsync(string partName, string outputPath, Func<Task> createPart)
        {
            try
            {
                // The part may write one file or a whole folder; RunPartAsync only cares whether
                // the task fails.
                await createPart();
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                Log.Error("System report: {0} failed: {1}", partName, ex);
                var errorFile = Path.ChangeExtension(outputPath, ErrorExtension);
                // The error file's folder is created first, because the part may have failed
                // before making it. If that fails, only the log entry remains.
                if (this.fileSystemOperations.CreateDirectoryIfNotExists(Path.GetDirectoryName(errorFile)))
                {
                    this.fileSystemOperations.CreateTextFile(errorFile, ex.Message);
                }
            }
        }

        /// <summary>
        /// Delete failures are only logged. This matters because the method runs in a finally
        /// block, where an exception would replace the report's result or an exception already in
        /// flight.
        /// </summary>
        private static void DeleteReportDirectory(string reportDirectory)
        {
            try
            {
                if (Directory.Exists(reportDirectory))
                {
                    Directory.Delete(reportDirectory, true);
                }
            }
            catch (IOException ex)
            {
                Log.Warn("Could not delete the system report directory {0}: {1}", reportDirectory, ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Warn("Could not delete the system report directory {0}: {1}", reportDirectory, ex.Message);
            }
        }

        /// <summary>
        /// Immutable description of one command-line part of the report.
        /// </summary>
        private sealed class CommandLine
        {
            public CommandLine(string reportName, string command, string arguments, string fileName)
            {
                this.ReportName = reportName;
                this.Command = command;
                this.Arguments = arguments;
                this.FileName = fileName;
            }

            public string ReportName { get; private set; }

            public string Command { get; private set; }

            public string Arguments { get; private set; }

            public string FileName { get; private set; }
        }
    }
}
