/*
 * Fetches a recording's frames as JPEG frames for a camera, recording id, start time and stop
 * time. Progress reporting and cancellation are optional, and the frames come back as a list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Threading;
using Telvonex.MediaStreaming;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding
{
    internal interface IStreamTranscodeService
    {
        Task<IList<JpegFrame>> GetImagesAsync(Camera camera, string recordingId, DateTime startTime,
            DateTime stopTime, IProgressProducer<double> progressProducer = null,
            CancellationToken cancellationToken = default);
    }
}
