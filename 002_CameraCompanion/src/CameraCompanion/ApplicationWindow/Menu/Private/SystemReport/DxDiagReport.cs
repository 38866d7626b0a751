/*
 * Generates a DirectX diagnostic text report by running dxdiag with the output path and then
 * waiting for the file to appear. CreateReportAsync runs the work on a thread pool task. It turns
 * DxDiagReportException, IOException and UnauthorizedAccessException into a .error file next to
 * the intended output. CreateDxDiagReportAsync deletes any old output and makes sure the directory
 * exists. It then starts the process, waits up to five minutes for it to exit and polls for the
 * output file, throwing DxDiagReportException on each failure.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using global::Common.FileSystem;

    internal class DxDiagReport : IDxDiagReport
    {
        /// <summary>
        /// Each attempt is preceded by a one-second delay, so the file check gives up after about
        /// 20 seconds.
        /// </summary>
        private const int NumberOfSecondsToTryIfFileExists = 20;

        /// <summary>
        /// Converted to 300000 milliseconds for WaitForExit.
        /// </summary>
        private static readonly TimeSpan WaitForProcessTime = TimeSpan.FromMinutes(5);
        private readonly IFileSystemOperations fileSystemOperations;

        public DxDiagReport(IFileSystemOperations fileSystemOperations)
        {
            this.fileSystemOperations = fileSystemOperations;
        }

        public async Task CreateReportAsync(string outputFilePath, CancellationToken ct)
        {
            try
            {
                Log.Info("Starting DxDiag report.");
                // Cancellation, including from the polling delay, is not caught and reaches the
                // caller.
                await Task.Run(async () => await this.CreateDxDiagReportAsync(outputFilePath, ct), ct);
                Log.Info("Creating DxDiag report done.");
            }
            catch (DxDiagReportException ex)
            {
                var errorMessage = ex.Message;
                Log.Error("Creating DxDiag report failed: {0}", errorMessage);

                var errorFile = Path.ChangeExtension(outputFilePath, ".error");
                this.fileSystemOperations.CreateTextFile(errorFile, errorMessage);
            }
            catch (IOException ex)
            {
                var errorMessage = ex.Message;
                Log.Error("Creating DxDiag report failed: {0}", errorMessage);

                var errorFile = Path.ChangeExtension(outputFilePath, ".error");
                this.fileSystemOperations.CreateTextFile(errorFile, errorMessage);
            }
            catch (UnauthorizedAccessException ex)
            {
                var errorMessage = ex.Message;
                Log.Error("Creating DxDiag report failed: {0}", errorMessage);

                var errorFile = Path.ChangeExtension(outputFilePath, ".error");
                this.fileSystemOperations.CreateTextFile(errorFile, errorMessage);
            }
        }

        private async Task CreateDxDiagReportAsync(string outputFilePath, CancellationToken ct)
        {
            Parameter.RequiresNotNull(outputFilePath, "outputFilePath");
            ct.ThrowIfCancellationRequested();

            Log.Info("Creating DxDiag report: {0}", outputFilePath);
            // Deleting the old file first ensures that the polling loop below can only succeed on
            // a file written by this run.
            if (File.Exists(outputFilePath))
            {
                File.Delete(outputFilePath);
            }

            var destinationDir = Path.GetDirectoryName(outputFilePath);
            if (!this.fileSystemOperations.CreateDirectoryIfNotExists(destinationDir))
            {
                Log.Error("Problems creating DxDiag report." +
                          "Could not create directory {0}", destinationDir);
                throw new DxDiagReportException("Could not create directory " + destinationDir);
            }

            // /t writes the report as text to the given path; the quotes keep a path with spaces
            // as one argument.
            var args = string.Format(CultureInfo.InvariantCulture, "/whql:off /t \"{0}\"", outputFilePath);
            using (var dxDiag = Process.Start("dxdiag", args))
            {
                // Process.Start returns null when no new process was started, and that is treated
                // as a failure.
                if (dxDiag == null)
                {
                    Log.Error("Problems creating DxDiag report. Could not start DxDiag process.");
                    throw new DxDiagReportException("Could not start DxDiag process.");
                }

                if (!dxDiag.WaitForExit((int)WaitForProcessTime.TotalMilliseconds))
                {
                    Log.Error("Problems creating DxDiag report. Gave up after {0}.", WaitForProcessTime);
                    throw new DxDiagReportException("DxDiag report timed out.");
                }

                dxDiag.Close();
            }

            // We must add an additional test for the existence of the result file.
            // In some cases (for example when running from a directory located on a USB stick)
            // the WaitForExit does not wait long enough.
            for (var count = 0; count < NumberOfSecondsToTryIfFileExists; count++)
            {
                // The delay comes before each check, so even a file that already exists is seen
                // only after one second; a cancelled token throws here instead of polling on.
                await Task.Delay(1000, ct);
                if (File.Exists(outputFilePath))
                {
                    return;
                }
            }

            Log.Error("Problems creating DxDiag report. No output found.");
            throw new DxDiagReportException("Problems creating DxDiag report. No output found.");
        }
    }

    /// <summary>
    /// Thrown on every failure path of CreateDxDiagReportAsync so CreateReportAsync can write its
    /// message to the error file.
    /// </summary>
    [Serializable]
    internal class DxDiagReportException : Exception
    {
        public DxDiagReportException(string errorMessage)
            : base(errorMessage)
        {
        }
    }
}
