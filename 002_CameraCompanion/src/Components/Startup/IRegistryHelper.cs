/*
 * Looks up the registered file path for a COM class id.
 */
using System;

namespace CameraCompanion.Components.Startup
{
    public interface IRegistryHelper
    {
        string ReadRegisteredFilePath(Guid clsid);
    }
}
