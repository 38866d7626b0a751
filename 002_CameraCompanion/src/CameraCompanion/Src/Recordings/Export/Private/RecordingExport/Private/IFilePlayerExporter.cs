/*
 * Copies a file player into a destination folder asynchronously and reports success; it can also
 * clean up that folder.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal interface IFilePlayerExporter
    {
        Task<bool> CopyFilePlayerAsync(string destinationFolder);

        void CleanupDestinationFolder(string destinationFolder);
    }
}
