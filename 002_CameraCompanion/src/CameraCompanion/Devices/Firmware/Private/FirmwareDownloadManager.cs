/*
 * Downloads firmware images so that concurrent requests for the same file share one download.
 * Requests are keyed by the final file path: under syncObj the first request starts a download,
 * and later ones join its task, each adding a progress callback to a shared fan-out. The download
 * is written to a ".part" file and renamed when complete, so a file at the final path counts as
 * finished and later requests return at once. A finished or failed download is taken out of the
 * map, so a new request starts over.
 */
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.Web;
using Telvonex.Web.Firmware;
using Telvonex.Web.Net;
using Telvonex.Web.OAuth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private
{
    [SingleInstance]
    internal class FirmwareDownloadManager : IFirmwareDownloadManager
    {
        private readonly IFirmwareService firmwareService;
        private readonly IFirmwareFileOperations firmwareFileOperations;
        /// <summary>
        /// Maps each final firmware path to its running download; only read or changed under
        /// syncObj.
        /// </summary>
        private readonly Dictionary<string, DownloadTaskItem> downloadTasks = new Dictionary<string, DownloadTaskItem>(); 

        private readonly object syncObj = new object();

        public FirmwareDownloadManager(IFirmwareService firmwareService, IFirmwareFileOperations firmwareFileOperations)
        {
            this.firmwareService = firmwareService;
            this.firmwareFileOperations = firmwareFileOperations;
        }

        public async Task DownloadFirmwareAsync(TokenCredentials credentials, FirmwareInfo firmwareInfo, string modelName, Action<DownloadTaskProgress> downloadProgress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(credentials);
            Parameter.RequiresNotNull(firmwareInfo);
            Parameter.RequiresNotNullOrWhiteSpace(firmwareInfo.DownloadFirmwarePath);

            // Computed outside the lock so the catch block below can remove the same key.
            var firmwarePath = firmwareFileOperations.GetFirmwarePath(firmwareInfo, modelName);
            Task task;
            // The check-and-add in GetOrCreateTaskAsync must be atomic, or two callers for one
            // path could start two downloads into the same file.
            lock (syncObj)
            {
                task = GetOrCreateTaskAsync(credentials, firmwareInfo, modelName, downloadProgress, ct);
            }

            try
            {
                await task;
            }
            catch (Exception)
            {
                // On failure the entry is removed, so the next call starts a fresh download
                // instead of getting this faulted task. Every waiting caller runs this, and
                // removing an absent key does nothing.
                lock (syncObj)
                {
                    downloadTasks.Remove(firmwarePath);
                }
                throw;
            }
        }

        public Stream GetFirmwareStream(FirmwareInfo firmwareInfo, string modelName)
        {
            Parameter.RequiresNotNull(firmwareInfo);
            Parameter.RequiresNotNullOrWhiteSpace(firmwareInfo.DownloadFirmwarePath);
            
            var firmwarePath = firmwareFileOperations.GetFirmwarePath(firmwareInfo, modelName);
            return firmwareFileOperations.OpenFirmwareFile(firmwarePath);
        }

        public async Task RemoveFirmwareFilesAsync(string modelName, FirmwareVersion latestVersion)
        {
            await firmwareFileOperations.RemoveFilesAsync(modelName, latestVersion);
        }

        private Task GetOrCreateTaskAsync(TokenCredentials credentials, FirmwareInfo firmwareInfo, string modelName, Action<DownloadTaskProgress> downloadProgress, CancellationToken ct)
        {
            var firmwarePath = firmwareFileOperations.GetFirmwarePath(firmwareInfo, modelName);
            // A completed file short-circuits: the caller gets a finished task, and its progress
            // callback is never registered or called.
            if (firmwareFileOperations.FirmwareExists(firmwarePath))
            {
                Log.Info("Firmware file already found: {0}", firmwareInfo.DownloadFirmwarePath);
                return TaskBuilder.FromIsCompleted();
            }

            Log.Info("Trying to get task for: {0}", firmwareInfo.DownloadFirmwarePath);

            DownloadTaskItem taskItem;
            if (!downloadTasks.TryGetValue(firmwarePath, out taskItem))
            {
                Log.Info("Adding task for: {0}", firmwareInfo.DownloadFirmwarePath);

                var progressHandler = new DownloadProgressHandler();
                // Only the first caller's credentials and cancellation token drive the shared
                // download; a joining caller's token does not cancel it.
                taskItem = new DownloadTaskItem(CreateDownloadStreamTaskAsync(credentials, firmwareInfo, firmwarePath, progressHandler, ct), progressHandler);
                downloadTasks.Add(firmwarePath, taskItem);
            }
            
            // Each caller, new or joining, adds its callback. A caller that joins late misses the
            // progress reported before it joined.
            taskItem.ProgressHandler.AddDownloadProgress(downloadProgress);

            return taskItem.Task;
        }

        private async Task CreateDownloadStreamTaskAsync(TokenCredentials credentials, FirmwareInfo firmwareInfo, string firmwarePath, DownloadProgressHandler progressHandler, CancellationToken ct)
        {
            // Writing to the .part name keeps FirmwareExists false until the rename, so a
            // half-written file is never returned as complete.
            var tempPath = firmwarePath + FirmwareFileOperations.PartSuffix;
            using (var fileStream = firmwareFileOperations.CreateFirmwareFile(tempPath))
            {
                await firmwareService.DownloadFirmwareAsync(fileStream, credentials, firmwareInfo, progressHandler.DownloadProgressNotifier, ct);
                // Removal happens only after the download succeeds. If the download throws, the
                // entry is left for the waiting callers' catch blocks to remove.
                lock (syncObj)
                {
                    downloadTasks.Remove(firmwarePath);
                }
            }

            await firmwareFileOperations.RenameFirmwareFileAsync(tempPath, Path.GetFileName(firmwarePath));
        }

        private class DownloadTaskItem
        {
            public DownloadTaskItem(Task task, DownloadProgressHandler progressHandler)
            {
                Task = task;
                ProgressHandler = progressHandler;
            }

            public Task Task { get; private set; }

            public DownloadProgressHandler ProgressHandler { get; private set; }
        }

        private class DownloadProgressHandler
        {
            private readonly List<Action<DownloadTaskProgress>> downloadProgresses;

            public DownloadProgressHandler()
            {
                downloadProgresses = new List<Action<DownloadTaskProgress>>();
            }

            public void DownloadProgressNotifier(DownloadTaskProgress progress)
            {
                Action<DownloadTaskProgress>[] items;
                lock (downloadProgresses)
                {
                    // Takes a snapshot under the lock and runs the callbacks outside it, so a
                    // callback added meanwhile cannot break the enumeration and slow callbacks do
                    // not block AddDownloadProgress.
                    items = downloadProgresses.ToArray();
                }

                foreach (var downloadProgressItem in items)
                {
                    downloadProgressItem(progress);
                }
            }

            public void AddDownloadProgress(Action<DownloadTaskProgress> progress)
            {
                lock (downloadProgresses)
                {
                    downloadProgresses.Add(progress);
                }
            }
        }
    }
}
