/*
 * Runs an external command, captures its standard output and writes it as a text report file.
 * CreateReportAsync moves the blocking work onto a thread pool task. When starting the process or
 * touching the file system fails with a security, access, I/O or Win32 error, it writes the
 * message to a file beside the output with the extension .error. The private work is split in two:
 * one overload prepares the output path and directory, the other starts the process and reads its
 * output.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Security;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using global::Common.FileSystem;

	internal class CommandLineReport : ICommandLineReport
    {
        private readonly IFileSystemOperations fileSystemOperations;

        public CommandLineReport(IFileSystemOperations fileSystemOperations)
        {
            this.fileSystemOperations = fileSystemOperations;
        }

        public async Task CreateReportAsync(string reportName, string command, string arguments, string outputFilePath, CancellationToken ct)
        {
            try
            {
                Log.Info("Starting report {0}", reportName);
                // Cancellation is not caught here; an OperationCanceledException from the token
                // checks or from Task.Run reaches the caller.
                await Task.Run(() => this.CreateReport(reportName, command, arguments, outputFilePath, ct), ct);
                Log.Info("Creating report done.");
            }
            catch (SecurityException ex)
            {
                var errorMessage = ex.Message;
                Log.Error("Creating report {0} failed: {1}", reportName, errorMessage);

                // ChangeExtension replaces the last extension, e.g. C:\r\ipconfig.txt becomes
                // C:\r\ipconfig.error.
                var errorFile = Path.ChangeExtension(outputFilePath, ".error");
                this.fileSystemOperations.CreateTextFile(errorFile, errorMessage);
            }
            catch (UnauthorizedAccessException ex)
            {
                var errorMessage = ex.Message;
                Log.Error("Creating report {0} failed: {1}", reportName, errorMessage);

                var errorFile = Path.ChangeExtension(outputFilePath, ".error");
                this.fileSystemOperations.CreateTextFile(errorFile, errorMessage);
            }
            catch (IOException ex)
            {
                var errorMessage = ex.Message;
                Log.Error("Creating report {0} failed: {1}", reportName, errorMessage);

                var errorFile = Path.ChangeExtension(outputFilePath, ".error");
                this.fileSystemOperations.CreateTextFile(errorFile, errorMessage);
            }
            catch (Win32Exception ex)
            {
                // Process.Start throws Win32Exception when the command cannot be found or started,
                // so a missing tool ends up here.
                var errorMessage = ex.Message;
                Log.Error("Creating report {0} failed: {1}", reportName, errorMessage);

                var errorFile = Path.ChangeExtension(outputFilePath, ".error");
                this.fileSystemOperations.CreateTextFile(errorFile, errorMessage);
            }
        }

        private static string CreateReport(string command, string arguments)
        {
            // Shell execution must be off for standard output to be redirected; no console window
            // or error dialog is shown.
            var procInfo = new ProcessStartInfo(command, arguments)
            {
                UseShellExecute = false,
                ErrorDialog = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            };

            using (StreamReader reader = Process.Start(procInfo).StandardOutput)
            {
                // ReadToEnd returns only when the process closes its output stream, so this blocks
                // until the command has finished writing.
                return reader.ReadToEnd();
            }
        }

        private void CreateReport(string reportName, string command, string arguments, string outputFilePath, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(outputFilePath, "outputFilePath");
            ct.ThrowIfCancellationRequested();

            Log.Info("Creating {0}: {1}", reportName, outputFilePath);
            // The old report is removed first, so if the directory step or the command then fails,
            // no stale file remains at this path.
            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }

            var destinationDir = Path.GetDirectoryName(outputFilePath);
            // A directory that cannot be created is only logged, so no .error file is written for
            // this case.
            if (!this.fileSystemOperations.CreateDirectoryIfNotExists(destinationDir))
            {
                Log.Error("Problems creating {0}. Could not create directory {1}.", reportName, destinationDir);
                return;
            }

            var report = CreateReport(command, arguments);
            // Checking the token again after the command runs means a cancelled request discards
            // the output instead of writing it.
            ct.ThrowIfCancellationRequested();

            this.fileSystemOperations.CreateTextFile(outputFilePath, report);
        }
    }
}
