/*
 * Lists the names, not full paths, of a path's immediate subdirectories, for example de-DE for
 * C:\App\de-DE.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Common.Localization.Private
{

    internal class DirectoryHelper : IDirectoryHelper
    {
        public IEnumerable<string> EnumerateDirectories(string path)
        {
            return Directory.EnumerateDirectories(path).Select(Path.GetFileName);
        }
    }
}
