namespace Common.Localization.Private
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    internal class DirectoryHelper : IDirectoryHelper
    {
        public IEnumerable<string> EnumerateDirectories(string path)
        {
            return Directory.EnumerateDirectories(path).Select(Path.GetFileName);
        }
    }
}
