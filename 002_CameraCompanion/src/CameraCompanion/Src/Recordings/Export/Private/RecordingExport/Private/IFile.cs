/*
 * A file abstraction whose DeleteIfExisting returns a boolean outcome.
 */
namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal interface IFile
    {
        bool DeleteIfExisting();
    }
}
