using System.Collections.Generic;
using System.IO;

namespace CameraCompanion.Components.Localization
{
    /// <summary>
    /// IDirectoryHelper implementation that enumerates the names of subdirectories.
    /// </summary>
    public class DirectoryHelper : IDirectoryHelper
    {
        /// <summary>
        /// Enumerate the names of the subdirectories of the given path.
        /// </summary>
        /// <param name="path">The parent directory path.</param>
        /// <returns>The names of the subdirectories.</returns>
        public IEnumerable<string> EnumerateDirectories(string path)
        {
            var fullPaths =  Directory.EnumerateDirectories(path);
            // Copying into a list completes the enumeration inside this call, so callers can
            // iterate the result repeatedly without touching the file system again.
            var names = new List<string>();
            foreach (var directoryPath in fullPaths)
            {
                // GetFileName keeps only the last path segment, e.g. "C:\Lang\de-DE" gives
                // "de-DE".
                names.Add(Path.GetFileName(directoryPath));
            }

            return names;
        }
    }
}
