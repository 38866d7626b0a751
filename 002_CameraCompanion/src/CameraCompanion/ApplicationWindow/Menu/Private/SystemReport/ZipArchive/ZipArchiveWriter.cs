/*
 * Collects file and directory paths, each with an optional target folder inside the archive, and
 * writes them into a new UTF-8 zip only when Save runs. Files are added before directories. The
 * lists are never cleared, so each later Save writes the earlier entries again. SaveAsync runs the
 * same Save on a long-running task.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Ionic.Zip;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport.ZipArchive
{
    internal class ZipArchiveWriter : IZipArchiveWriter
    {
        /// <summary>
        /// Source file path paired with its folder inside the archive; a null or empty folder means
        /// the archive root.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> archiveFiles = new List<KeyValuePair<string, string>>();

        private readonly List<KeyValuePair<string, string>> archiveDirectories = new List<KeyValuePair<string, string>>();

        /// <inheritdoc />
        public string ArchiveComment { get; set; }

        /// <inheritdoc />
        public void AddFile(string filePath, string archiveDirectoryPath = null)
        {
            // Blank paths are rejected when added, so Save never gets them.
            Parameter.RequiresNotNullOrWhiteSpace(filePath);

            archiveFiles.Add(new KeyValuePair<string, string>(filePath, archiveDirectoryPath));
        }

        /// <inheritdoc />
        public void AddFilesFromDirectory(string directoryPath, string archiveDirectoryPath = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath);

            archiveDirectories.Add(new KeyValuePair<string, string>(directoryPath, archiveDirectoryPath));
        }

        /// <inheritdoc />
        public void Save(string outputFilePath)
        {
            Log.Info("Saving zip file: {0}", outputFilePath);
            Parameter.RequiresNotNullOrWhiteSpace(outputFilePath);

            // UTF-8 encoding keeps non-ASCII entry names readable.
            using (var zipFile = new ZipFile(Encoding.UTF8))
            {
                // The archive comment is set only when it is not blank.
                if (!string.IsNullOrWhiteSpace(ArchiveComment))
                {
                    zipFile.Comment = ArchiveComment;
                }

                AddFiles(zipFile);
                AddFilesFromDirectories(zipFile);

                zipFile.Save(outputFilePath);
                Log.Info("Saving zip file done: {0}", outputFilePath);
            }
        }

        /// <inheritdoc />
        public Task SaveAsync(string outputFilePath)
        {
            // The returned task completes when the archive is written, or faults if Save throws.
            return LongRunningTask.Run(() => Save(outputFilePath));
        }

        private void AddFiles(ZipFile zipFile)
        {
            foreach (var file in archiveFiles)
            {
                // DotNetZip keeps the source path's folders when the archive path is null, so null
                // is mapped to an empty string to place the file at the archive root.
                zipFile.AddFile(file.Key, string.IsNullOrEmpty(file.Value) ? string.Empty : file.Value);
            }
        }

        private void AddFilesFromDirectories(ZipFile zipFile)
        {
            foreach (var directory in archiveDirectories)
            {
                // Adds the directory's contents recursively under the given archive folder, or at
                // the root when none was given.
                zipFile.AddDirectory(directory.Key, string.IsNullOrEmpty(directory.Value) ? string.Empty : directory.Value);
            }
        }
    }
}
