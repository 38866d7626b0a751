/*
 * Reads the recording of a camera between two times and returns its video frames as JPEG images. A
 * MediaFrameReceiver collects the frames and reports progress. A filter thread streams the
 * recording into the receiver, and a runner made from that thread drives the stream until it ends.
 * Read failures from the media layer come back as TranscodeStreamException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.MediaStreaming;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding
{
    /// <summary>
    /// Reads a stretch of a camera's recording and hands back its frames as images, for the frame-by-frame dialog.
    /// </summary>
    internal class StreamTranscodeService : IStreamTranscodeService
    {
        private const string ThreadType = "FrameByFrame";

        private readonly IFilterThreadProvider filterThreadProvider;
        private readonly Func<IFilterThread, IFilterChainRunner> filterChainRunnerProvider;

        public StreamTranscodeService(IFilterThreadProvider filterThreadProvider, Func<IFilterThread, IFilterChainRunner> filterChainRunnerProvider)
        {
            this.filterThreadProvider = filterThreadProvider;
            this.filterChainRunnerProvider = filterChainRunnerProvider;
        }

        public async Task<IList<JpegFrame>> GetImagesAsync(Camera camera, string recordingId, DateTime startTime, DateTime stopTime,
                                                           IProgressProducer<double> progressProducer = null, CancellationToken cancellationToken = default)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNullOrWhiteSpace(recordingId, nameof(recordingId));

            Log.Info("Reading the frames of recording {0} of {1} from {2:o} to {3:o}", recordingId, camera.Id, startTime, stopTime);
            var serverInformation = new MediaServerInformation(camera.Address, camera.Port, camera.Credentials, camera.VideoSourceIndex);
            // Without a producer, progress goes to a sink that drops it, so the receiver always
            // has something to report to.
            var progress = progressProducer ?? Telvonex.Core.Threading.Progress<double>.None;
            var receiver = new MediaFrameReceiver(startTime, stopTime, progress.Report);
            // Audio is dropped at the source. The receiver only keeps video frames inside the
            // start and stop times.
            var filterThread = filterThreadProvider.CreateRecordingOutputThread(serverInformation, recordingId, startTime, stopTime, receiver, ThreadType, discardAudio: true);
            try
            {
                await filterChainRunnerProvider(filterThread).ExecuteAsync(cancellationToken);
            }
            catch (MediaException e)
            {
                // Only MediaException is wrapped here. Any other failure from the run passes on to
                // the caller unchanged.
                throw new TranscodeStreamException("The recording could not be read: " + e.Message, e);
            }

            // A cancelled run throws even if the runner returned normally, so a partial set of
            // frames is never returned as complete.
            cancellationToken.ThrowIfCancellationRequested();
            // The receiver's last report is the share reached by the last frame, and it sends none
            // when stopTime is not after startTime. For example, from 10:00:00 to 10:00:10 with
            // the last frame at 10:00:09.6, it reports 0.96; this call brings the value to 1.
            progress.Report(1d);
            // Returns a copy, so the result does not change if the receiver's list is cleared by a
            // later Start.
            return receiver.Frames.ToList();
        }
    }
}
