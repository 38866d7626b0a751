/*
 * Exports recorded clips from one or more cameras into ASF files in a target folder, and copies
 * the file player alongside them. ExportRecordingsToAsfAsync starts one task per camera plus the
 * player copy and awaits them together. Each camera task exports its clips one after another
 * through ExportClipToAsfAsync, which picks a free file name, streams the recording through a
 * progress filter into an ASF writer, and deletes the file on failure. Progress from all clips
 * flows into one shared callback that turns exported time into a fraction of the total clip
 * duration, and per-clip results are folded into one overall ExportResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.MediaStreaming;

using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Recordings.Playback.Scheduling;

using Common.FileSystem;
using Common.OS;
using Common.Settings;
using Common.Utils;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private {
    internal class RecordingExportService : IRecordingExportService {
        /// <summary>
        /// Extension given to every exported file; GetTargetFilepath passes it when it builds the
        /// timestamped name.
        /// </summary>
        private const string ExportFileExtension = ".asf";

        private readonly IFilterThreadProvider filterThreadProvider;
        /// <summary>
        /// Builds the runner that drives a filter thread to completion; it is called once per clip
        /// with the thread made for that clip.
        /// </summary>
        private readonly Func<IFilterThread, IFilterChainRunner> filterChainRunnerProvider;
        /// <summary>
        /// Maps a path to a file object, used only to delete the output of a failed clip.
        /// </summary>
        private readonly Func<string, IFile> fileProvider;
        private readonly IFilePlayerExporter filePlayerExporter;
        private readonly IShell shell;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IOpenExportFolderSetting openExportFolderSetting;
        /// <summary>
        /// Per-device parameter cache, read once per clip for the camera's tilt orientation, which
        /// is passed to the ASF writer.
        /// </summary>
        private readonly IDeviceParametersCache capabilityService;

        public RecordingExportService(IFilterThreadProvider filterThreadProvider,
                                      Func<IFilterThread, IFilterChainRunner> filterChainRunnerProvider,
                                      Func<string, IFile> fileProvider,
                                      IFilePlayerExporter filePlayerExporter,
                                      IShell shell,
                                      IFileSystemOperations fileSystemOperations,
                                      IOpenExportFolderSetting openExportFolderSetting,
                                      IDeviceParametersCache capabilityService) {
            this.fileProvider = fileProvider;
            this.filterThreadProvider = filterThreadProvider;
            this.filterChainRunnerProvider = filterChainRunnerProvider;
            this.filePlayerExporter = filePlayerExporter;
            this.shell = shell;
            this.fileSystemOperations = fileSystemOperations;
            this.openExportFolderSetting = openExportFolderSetting;
            this.capabilityService = capabilityService;
        }

        public async Task<ExportResult> ExportRecordingsToAsfAsync(Dictionary<Camera, IList<RecordingClip>> recordingsToExport,
                                                                   string targetDirectoryPath,
                                                                   string digitalSignature,
                                                                   IProgressProducer<double> totalExportProgress = null,
                                                                   CancellationToken cancellationToken = default(CancellationToken)) {
            // Null arguments and an empty dictionary are rejected up front; digitalSignature is
            // not checked here.
            Parameter.RequiresNotNull(recordingsToExport, nameof(recordingsToExport));
            Parameter.RequiresNotNull(targetDirectoryPath, nameof(targetDirectoryPath));
            Parameter.Requires(recordingsToExport.Count > 0);

            // Without a caller-supplied producer a no-op one is used, so the progress callback
            // below can report unconditionally.
            totalExportProgress = totalExportProgress ?? Telvonex.Core.Threading.Progress<double>.None;
            // Sums the length of every clip over all cameras; this is the denominator for overall
            // progress.
            var totalDuration = TimeSpan.Zero;
            foreach (var listClip in recordingsToExport.Values) {
                foreach (var clip in listClip) {
                    totalDuration += clip.ClipStopTime - clip.ClipStartTime;
                }
            }
            var totalTimeReported = TimeSpan.Zero;
            // Each report carries a newly exported span rather than a running total, so it is
            // accumulated before dividing. Example: clips of 30 s and 90 s give 120 s; after three
            // 10 s reports the total is 30 s and 0.25 is reported.
            var relativeExportProgress = new Telvonex.Core.Threading.Progress<TimeSpan>(reportedTime => {
                totalTimeReported += reportedTime;
                totalExportProgress.Report(totalTimeReported.Ticks / (double) totalDuration.Ticks);
            });

            // Every camera's task is started here before any is awaited, so cameras export
            // concurrently while the clips of one camera run in sequence.
            var cameraExportTasks = new List<Task<IEnumerable<IndividualExportResult>>>();
            foreach (var recording in recordingsToExport) {
                cameraExportTasks.Add(ExportClipsToAsfAsync(recording.Key, recording.Value, targetDirectoryPath, digitalSignature, cancellationToken, relativeExportProgress));
            }

            // The file player copy runs alongside the camera exports; its bool result does not
            // feed into the overall result.
            var exportingTasks = new List<Task> { CopyFilePlayerAsync(targetDirectoryPath) };
            exportingTasks.AddRange(cameraExportTasks);
            // Waits for every task; an exception that no per-clip or copy handler catches is
            // rethrown here and no result is returned.
            await Task.WhenAll(exportingTasks);

            // Mixed outcomes, for example one success and one failure, fall through all three
            // checks and keep OneOrMoreFailed.
            var exportResult = ExportResult.OneOrMoreFailed;
            // Checks go from most specific to broadest: all successful, then all media runtime
            // errors, then all failures of either kind. A camera with no clips yields an empty
            // list, which passes every All check.
            if (cameraExportTasks.All(t => t.Result.All(result => result == IndividualExportResult.Successful))) {
                exportResult = ExportResult.AllExportsSuccessful;
            }

            else if (cameraExportTasks.All(t => t.Result.All(result => result == IndividualExportResult.MediaRuntimeException))) {
                exportResult = ExportResult.MediaRuntimeException;
            }

            else if (cameraExportTasks.All(t => t.Result.All(result => result == IndividualExportResult.Failed || result == IndividualExportResult.MediaRuntimeException))) {
                exportResult = ExportResult.AllExportsFailed;
            }

            // The folder is opened for every outcome except AllExportsFailed; the call is not
            // awaited, so the returned result does not wait on the shell.
            if (exportResult != ExportResult.AllExportsFailed && exportResult != ExportResult.Canceled) {
                Log.Info("Export completed, the export folder is opened.");
                OpenTargetDirectoryAsync(targetDirectoryPath).FailOnFaulted();
            }

            // A cancellation request replaces whatever outcome was computed, even if every clip
            // finished.
            if (cancellationToken.IsCancellationRequested) {
                exportResult = ExportResult.Canceled;
            }

            return exportResult;
        }

        /// <summary>
        /// Exports one camera's clips strictly one after another and returns one result per clip in
        /// input order.
        /// </summary>
        private async Task<IEnumerable<IndividualExportResult>> ExportClipsToAsfAsync(Camera camera,
                                                                                      IEnumerable<RecordingClip> recordingsToExport,
                                                                                      string targetDirectoryPath,
                                                                                      string digitalSignature,
                                                                                      CancellationToken cancellationToken,
                                                                                      Telvonex.Core.Threading.Progress<TimeSpan> relativeExportProgress) {
            List<IndividualExportResult> exportResults = new List<IndividualExportResult>();            
            foreach (var recording in recordingsToExport) {
                // Once cancellation is requested, the remaining clips are not started and are
                // recorded as Failed, so the list still has one entry per clip.
                if (cancellationToken.IsCancellationRequested) {
                    exportResults.Add(IndividualExportResult.Failed);
                }
                else {
                    // The target path is built from the camera name and the clip start, and the
                    // frame rate comes from the clip's recording.
                    exportResults.Add(await ExportClipToAsfAsync(camera, recording.RecordingId, recording.ClipStartTime, recording.ClipStopTime,
                                                                 GetTargetFilepath(targetDirectoryPath, camera.Name, recording.ClipStartTime),
                                                                 digitalSignature, relativeExportProgress, recording.Recording.FrameRate, cancellationToken));
                }
            }
            return exportResults;
        }

        /// <summary>
        /// Does nothing when the setting is off; a Win32Exception raised while launching the folder
        /// is logged and swallowed.
        /// </summary>
        private async Task OpenTargetDirectoryAsync(string targetDirectoryPath) {
            try {
                if (!openExportFolderSetting.Value) {
                    return;
                }

                await shell.StartAsync(targetDirectoryPath, string.Empty);
            }
            catch (System.ComponentModel.Win32Exception) {
                Log.Warn("Failed to open explorer");
            }
        }

        /// <summary>
        /// Returns the exporter's result; the handled IO and access errors return false instead of
        /// failing the whole export.
        /// </summary>
        private async Task<bool> CopyFilePlayerAsync(string targetDirectoryPath) {
            try {
                return await filePlayerExporter.CopyFilePlayerAsync(targetDirectoryPath);
            } catch(System.IO.IOException e) {
                Log.Warn("Could not export TELVONEX File Player. {0}", e);
                // Only an IO failure triggers cleanup of the destination folder; an access error
                // leaves it as it is.
                filePlayerExporter.CleanupDestinationFolder(targetDirectoryPath);
            } catch (UnauthorizedAccessException e) {
                Log.Warn("Could not export TELVONEX File Player. {0}", e);
            }
            return false;
        }

        private string GetTargetFilepath(string targetDirectoryPath, string cameraName, DateTime startTime) {
            // The start time is converted to local time before it goes into the name.
            var suffix = fileSystemOperations.GetTimestampedFileName(cameraName, startTime.ToLocalTime(), ExportFileExtension);
            return System.IO.Path.Combine(targetDirectoryPath, suffix);
        }

        private async Task<IndividualExportResult> ExportClipToAsfAsync(Camera camera, string recordingIdentifier, DateTime startTime,
                                                                        DateTime stopTime, string targetFilePath, string digitalSignature,
                                                                        IProgressProducer<TimeSpan> relativeExportProgress, double frameRate,
                                                                        CancellationToken cancellationToken = default(CancellationToken)) {
            Parameter.RequiresNotNull(recordingIdentifier, nameof(recordingIdentifier));
            Parameter.RequiresNotNull(targetFilePath, nameof(targetFilePath));

            Log.Info("Asynchronous export to ASF, camera: {0}, recording: {1}, start: {2}, stop: {3}, target file: {4}",
                         camera.Id, recordingIdentifier, startTime.ToString("HH:mm:ss.ff", System.Globalization.CultureInfo.InvariantCulture), stopTime.ToString("HH:mm:ss.ff", System.Globalization.CultureInfo.InvariantCulture), targetFilePath);

            // Resolves clashes with files already in the folder before anything is written.
            targetFilePath = AddSuffixIfFileExists(targetFilePath);
            // Stays Failed for a general media error or a cancellation; only a media runtime error
            // changes it.
            var result = IndividualExportResult.Failed;
            try {
                await GetFilterThreadSessionAsync(camera, recordingIdentifier, startTime, stopTime, targetFilePath, digitalSignature, frameRate, relativeExportProgress, cancellationToken);
                return IndividualExportResult.Successful;
            } catch (MediaRuntimeException e) {
                Log.Info("Recording export failed. {0}", e);
                result = IndividualExportResult.MediaRuntimeException;
            } catch (MediaException e) {
                Log.Info("Recording export failed. {0}", e);
            } catch (OperationCanceledException) {
                Log.Info("The export was canceled.");
            }

            // Every handled failure ends here and removes the partial file; exceptions of other
            // types propagate to the caller without this cleanup.
            TryDeleteTargetFile(targetFilePath);
            return result;
        }

        private string AddSuffixIfFileExists(string targetFilePath) {
            var directoryName = System.IO.Path.GetDirectoryName(targetFilePath);
            // Names are compared without extensions, so an existing file with the same base name
            // but another extension also counts as taken.
            var existingFilenames = fileSystemOperations.EnumerateFiles(directoryName).Select(System.IO.Path.GetFileNameWithoutExtension);

            var newFilename = existingFilenames.GetUniqueName(System.IO.Path.GetFileNameWithoutExtension(targetFilePath));

            return System.IO.Path.Combine(directoryName, newFilename + System.IO.Path.GetExtension(targetFilePath));
        }

        /// <summary>
        /// Builds and runs the pipeline for one clip: the recording output thread feeds a progress
        /// filter whose output is the ASF writer. Awaiting the runner makes its exceptions,
        /// cancellation included, reach ExportClipToAsfAsync.
        /// </summary>
        private async Task GetFilterThreadSessionAsync(Camera camera, string recordingIdentifier, DateTime startTime,
                                                       DateTime stopTime, string targetFilePath, string digitalSignature,
                                                       double frameRate, IProgressProducer<TimeSpan> relativeExportProgress, CancellationToken cancellationToken) {
            Log.Info("GetFilterThreadSessionTask, camera: {0}, recording: {1}, target file: {2}", camera, recordingIdentifier, targetFilePath);

            var serverInformation = new MediaServerInformation(camera.Address, camera.Port, camera.Credentials, camera.VideoSourceIndex);

            // Fetched again for each clip; only the tilt orientation is used.
            var parameters = await capabilityService.GetParametersAsync(camera.Id);
            var tiltOrientation = parameters.TiltOrientation;

            IAsfWriter filterChain = new AsfWriter(targetFilePath, digitalSignature, camera, tiltOrientation);
            // The filter gets ExportProgressInterval and the shared progress producer, and
            // forwards to the writer set as its Output.
            var exportedDurationReportingFilter = new ProgressReportFilter(ExportProgressInterval, relativeExportProgress) { Output = filterChain };

            var filterSession =
                filterThreadProvider.CreateRecordingOutputThread(serverInformation, recordingIdentifier, startTime, stopTime, exportedDurationReportingFilter,
                                                                 "RecordingExport", frameRate);
            // The cancellation token is handed to the runner; ExportClipsToAsfAsync also checks it
            // between clips.
            await filterChainRunnerProvider(filterSession).ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Deletion problems are logged and not thrown, so the clip's original failure result is
        /// still returned.
        /// </summary>
        private void TryDeleteTargetFile(string filePath) {
            var targetFile = fileProvider(filePath);
            try {
                targetFile.DeleteIfExisting();
            } catch (System.IO.IOException e) {
                Log.Warn("Could not delete file \"{0}\": {1}", filePath, e);
            } catch (UnauthorizedAccessException e) {
                Log.Warn("Could not delete file \"{0}\": {1}", filePath, e);
            }
        }

        /// <summary>
        /// Interval passed to each clip's progress filter.
        /// </summary>
        private static readonly TimeSpan ExportProgressInterval = TimeSpan.FromSeconds(10);
    }
}
