/*
 * Reads a file's version and checks whether a COM class can be activated by its class id.
 */
using System;

namespace CameraCompanion.Components.Startup
{
    public interface IFileSystemHelper
    {
        Version GetFileVersion(string filePath);

        bool CanActivateComObject(Guid clsid);
    }
}
