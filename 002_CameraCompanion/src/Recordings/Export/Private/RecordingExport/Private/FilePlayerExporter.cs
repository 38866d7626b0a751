using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    /// <summary>
    /// Copies the TELVONEX File Player, which ships beside the program in the folder FilePlayer, into an export folder so
    /// that the exported files can be played where they are taken.
    /// </summary>
    internal class FilePlayerExporter : IFilePlayerExporter
    {
        private const string FilePlayerFolderName = "FilePlayer";

        private readonly string filePlayerFolder;

        public FilePlayerExporter()
        {
            filePlayerFolder = Path.Combine(Path.GetDirectoryName(typeof(FilePlayerExporter).Assembly.Location) ?? AppContext.BaseDirectory, FilePlayerFolderName);
        }

        /// <summary>
        /// Copies the file player's files into the destination folder; an existing file of the same name is replaced.
        /// </summary>
        /// <returns>false when the program has no file player to copy.</returns>
        public Task<bool> CopyFilePlayerAsync(string destinationFolder)
        {
            return Task.Run(() =>
            {
                if (!Directory.Exists(filePlayerFolder))
                {
                    Log.Warn("The TELVONEX File Player is not found in {0}", filePlayerFolder);
                    return false;
                }

                Directory.CreateDirectory(destinationFolder);
                foreach (var file in PlayerFiles())
                {
                    var target = Path.Combine(destinationFolder, Path.GetRelativePath(filePlayerFolder, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }

                Log.Info("The TELVONEX File Player is copied to {0}", destinationFolder);
                return true;
            });
        }

        /// <summary>
        /// Removes what was copied of the file player from the destination folder.
        /// </summary>
        public void CleanupDestinationFolder(string destinationFolder)
        {
            if (!Directory.Exists(filePlayerFolder))
            {
                return;
            }

            foreach (var file in PlayerFiles())
            {
                var target = Path.Combine(destinationFolder, Path.GetRelativePath(filePlayerFolder, file));
                try
                {
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                    }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Log.Warn("Could not remove {0}: {1}", target, e.Message);
                }
            }
        }

        private IEnumerable<string> PlayerFiles()
        {
            return Directory.EnumerateFiles(filePlayerFolder, "*", SearchOption.AllDirectories).ToList();
        }
    }
}
