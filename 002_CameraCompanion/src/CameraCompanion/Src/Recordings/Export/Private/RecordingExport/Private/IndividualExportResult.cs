/*
 * The outcome of exporting one item: success, a media runtime error, or another failure.
 */
namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal enum IndividualExportResult
    {
        Successful,
        MediaRuntimeException,
        Failed
    }
}
