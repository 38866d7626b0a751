using System.IO;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    /// <summary>
    /// A file on disk, named by its path (the export's target file that is removed when its export fails).
    /// </summary>
    internal class FileWrapper : IFile
    {
        private readonly string path;

        public FileWrapper(string path)
        {
            Parameter.RequiresNotNullOrWhiteSpace(path, nameof(path));
            this.path = path;
        }

        /// <summary>
        /// Deletes the file if it exists.
        /// </summary>
        /// <returns>true if a file was deleted.</returns>
        public bool DeleteIfExisting()
        {
            if (!File.Exists(path))
            {
                return false;
            }

            File.Delete(path);
            return true;
        }
    }
}
