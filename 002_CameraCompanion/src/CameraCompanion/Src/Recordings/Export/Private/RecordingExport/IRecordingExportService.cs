/*
 * Exports recording clips, grouped by camera, into one ASF file at a target path with a digital
 * signature string. Progress reporting and cancellation are optional, and the overall outcome
 * comes back as an ExportResult.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    internal interface IRecordingExportService
    {
        Task<ExportResult> ExportRecordingsToAsfAsync(
            Dictionary<Camera, IList<RecordingClip>> recordingsToExport,
            string targetFilePath,
            string digitalSignature,
            IProgressProducer<double> progressProducer = null,
            CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Overall outcome. The values tell apart a media runtime error, failure of all exports,
    /// failure of one or more, success of all, and cancellation.
    /// </summary>
    internal enum ExportResult
    {
        MediaRuntimeException,
        AllExportsFailed,
        OneOrMoreFailed,
        AllExportsSuccessful,
        Canceled
    }
}
