/*
 * Deletes a file, turning I/O and access-denied failures into logged warnings so the caller goes
 * on without an exception.
 */
using System;
using System.IO;
using Telvonex.Core.Logging.Private;

namespace CameraCompanion.Components.Feedback.Private;

/// <summary>
/// Class to handle file system operations
/// </summary>
internal class FileOperations : IFileOperations
{
    /// <inheritdoc cref="IFileOperations.RemoveFile" />
    public void RemoveFile(string path)
    {
        try
        {
            // File.Delete does not throw when the file is absent, so a missing file counts as
            // success here.
            File.Delete(path);
        }
        catch (IOException e)
        {
            Telvonex.Core.Logging.Log.Warn("File could not be removed: {0}", e);
        }
        catch (UnauthorizedAccessException e)
        {
            Telvonex.Core.Logging.Log.Warn("File could not be removed: {0}", e);
        }
    }
}
