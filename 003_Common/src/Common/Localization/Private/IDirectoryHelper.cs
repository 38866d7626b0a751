/*
 * Internal contract that enumerates directories for a path, returning them as strings.
 */
using System.Collections.Generic;

namespace Common.Localization.Private
{
    internal interface IDirectoryHelper
    {
        IEnumerable<string> EnumerateDirectories(string path);
    }
}
