using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Components.Media;
using CameraCompanion.Components.Status;
using Services.Components.Cameras;
using Services.Components.Playback;
using Services.Components.StreamingSessions;
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Maps search results, video control states and streaming session events to the single Status
    /// shown for playback. isPlaybackActive decides whether a later Stopped state is shown at all.
    /// </summary>
    public class PlaybackStatusControlViewModel : StatusControlViewModelBase, IPlaybackStatusControlViewModel
    {
        private readonly IStreamingSessionService streamingSessionService;
        private readonly ILog log = Log.Create();
        /// <summary>
        /// Guards the connection point and session state that are shared between the streaming
        /// event handlers and the report methods.
        /// </summary>
        private readonly object syncRoot = new object();
        private bool isConnectedToStreamingSession;
        private StreamingSessionError streamingSessionError;
        private PlaybackConnectionPoint currentConnectionPoint;
        private bool isPlaybackActive;
        /// <summary>
        /// Null until the first search result arrives. MediaEnded defers to it only once a result
        /// exists.
        /// </summary>
        private SchedulerResult? previousSearchResult;

        public PlaybackStatusControlViewModel(IStreamingSessionService streamingSessionService)
        {
            Parameter.RequiresNotNull(streamingSessionService, "streamingSessionService");

            this.streamingSessionService = streamingSessionService;

            // Until a search result or video state is reported, the control shows that no
            // recording is available.
            Status = new NoRecordingAvailableStatus();
        }

        public bool HasStreamingSessionError
        {
            // None is the cleared state. Any other value, Unknown included, counts as an error.
            get { return streamingSessionError != StreamingSessionError.None; }
        }

        /// <summary>
        /// The connection point is stored before subscribing, so events for it that arrive right
        /// after subscription are matched rather than ignored.
        /// </summary>
        public void StartListening(PlaybackConnectionPoint connectionPoint)
        {
            log.Debug("Start listening");

            lock (syncRoot)
            {
                currentConnectionPoint = connectionPoint;
            }

            // NOTE: This event handler also manages a problem with the PressPlay API. If you start a new connection, stop it, and connect to the
            // same camera as before, but on a _different_ recording ID, you'll first receive the ClientConnected event, followed immediately
            // by a StreamEnd event (though some might get video). But you will not receive any error status on the StreamEnd event. If so,
            // there's no way to know for sure that you actually have _lost_ your connection, and not just retrieving normal stream end
            // messages from the camera.
            streamingSessionService.ClientConnected += HandleStreamingClientConnected;
            streamingSessionService.SessionErrorOccurred += HandleStreamingErrorOccurred;
        }

        public void StopListening()
        {
            log.Debug("Stop listening");

            // Handlers are detached first and the state is reset afterwards. The next
            // StartListening then begins with no connection flag and no stale error.
            streamingSessionService.ClientConnected -= HandleStreamingClientConnected;
            streamingSessionService.SessionErrorOccurred -= HandleStreamingErrorOccurred;

            lock (syncRoot)
            {
                currentConnectionPoint = null;
                isConnectedToStreamingSession = false;
                streamingSessionError = StreamingSessionError.None;
            }
        }

        public void StopProgress()
        {
            // Only the waiting indicator is cleared, and Status is left as it is.
            IsWaiting = false;
        }

        public void ReportSearching()
        {
            log.Debug("Searching");

            IsWaiting = true;
            Status = new EmptyStatus();
            // A search means there is no stream yet, so a later Stopped state must not show the
            // stopped status.
            isPlaybackActive = false;
        }

        public void ReportNoRecording()
        {
            log.Debug("No recording available");

            Status = new NoRecordingAvailableStatus();
            isPlaybackActive = false;
            IsWaiting = false;
        }

        public void ReportSearchResult(SchedulerResult schedulerResult)
        {
            // Cleared first; the Searching case turns it back on through ReportSearching.
            IsWaiting = false;

            // Remembered so that a later MediaEnded shows this search result instead of a stream
            // state.
            previousSearchResult = schedulerResult;

            switch (schedulerResult)
            {
                case SchedulerResult.NoRecordingAvailable:
                    Status = new NoRecordingAvailableStatus();
                    break;

                case SchedulerResult.NoContact:
                    Status = new NoContactStatus();
                    break;

                case SchedulerResult.Unauthorized:
                    Status = new InvalidCredentialsStatus();
                    break;

                case SchedulerResult.SearchFailed:
                    Status = new TextStatus(Resources.SearchStatus_Failed);
                    break;

                case SchedulerResult.Searching:
                    ReportSearching();
                    break;

                case SchedulerResult.DeviceIncapable:
                    // This one is extremely hard to test, since we don't know when the device supports playback or not.
                    Status = new TextStatus(Resources.SearchStatus_Incapable);
                    break;

                case SchedulerResult.Success:
                    // No action, all good
                    break;

                default:
                    Asserter.Fail("Unhandled result type: {0}", schedulerResult);
                    break;
            }
        }

        public void ReportVideoControlStatus(ActualState videoControlState)
        {
            log.Info("Video control status: {0}", videoControlState);

            // Cleared for every state; only Connecting and NotReady turn it back on.
            IsWaiting = false;

            switch (videoControlState)
            {
                case ActualState.Connecting:
                case ActualState.NotReady:
                    Status = new EmptyStatus();
                    IsWaiting = true;
                    // Playback counts as active while connecting, so a Stopped state that follows
                    // is shown as stopped.
                    isPlaybackActive = true;
                    break;

                case ActualState.None:
                    Status = new EmptyStatus();
                    // A fresh or working stream discards any earlier session error, so that error
                    // is not shown by a later ConnectionError or MediaEnded.
                    streamingSessionError = StreamingSessionError.None;
                    break;

                case ActualState.Stopped:
                    // Stopped changes the status only after playback has been active. A stop
                    // before any playback leaves the search or error status in place.
                    if (isPlaybackActive)
                    {
                        Status = new StoppedStatus();
                    }
                    break;

                case ActualState.Paused:
                    Status = new PausedStatus();
                    isPlaybackActive = true;
                    streamingSessionError = StreamingSessionError.None;
                    break;

                case ActualState.Playing:
                    Status = new PlayingStatus();
                    isPlaybackActive = true;
                    streamingSessionError = StreamingSessionError.None;
                    break;

                case ActualState.ConnectionError:
                    Status = GetConnectionErrorStatus();
                    isPlaybackActive = false;
                    break;

                case ActualState.DecoderError:
                    Status = new TextStatus(Resources.VideoStatus_DecoderError);
                    isPlaybackActive = false;
                    break;

                case ActualState.RenderingError:
                    Status = new TextStatus(Resources.VideoStatus_RenderingError);
                    isPlaybackActive = false;
                    break;

                case ActualState.MediaComponentError:
                    Status = new TextStatus(Resources.VideoStatus_MediaComponentsError);
                    isPlaybackActive = false;
                    break;

                case ActualState.NoAudioHardware:
                    Status = new EmptyStatus();
                    isPlaybackActive = false;
                    break;

                case ActualState.MediaEnded:
                    // The HasValue check is needed because a null result also compares unequal to
                    // Success.
                    if (previousSearchResult.HasValue && previousSearchResult != SchedulerResult.Success)
                    {
                        // Normal case. The search didn't give us a valid recording, so we show the result instead of any stream state
                        // from the device.
                    }
                    else
                    {
                        // After a successful search, or when no search result exists, the end of
                        // media counts as a session error if one was recorded and as no recording
                        // otherwise.
                        Status = HasStreamingSessionError
                            ? GetConnectionErrorStatus()
                            : new NoRecordingAvailableStatus();
                    }

                    isPlaybackActive = false;
                    break;

                default:
                    Asserter.Fail("Unknown status: " + videoControlState);
                    break;
            }
        }

        public void ReportNoStream()
        {
            log.Info("Setting status to no stream allowed");

            Status = new RecordingAvailableNoStreamingAllowedStatus();
            isPlaybackActive = false;
        }

        public void ClearStatus()
        {
            Status = new EmptyStatus();
        }

        public void ReportSpeedRatio(double speedRatio)
        {
            Status = new PlaybackSpeedStatus(speedRatio);
        }

        /// <summary>
        /// A specific message is given only when the session for the current connection point
        /// reported a connection. Otherwise the error is treated as an internal connection error.
        /// </summary>
        private CameraStatusBase GetConnectionErrorStatus()
        {
            lock (syncRoot)
            {
                if (isConnectedToStreamingSession)
                {
                    switch (streamingSessionError)
                    {
                        case StreamingSessionError.NoContact:
                            log.Info("Setting status to no contact");
                            return new NoContactStatus();

                        case StreamingSessionError.InvalidCredentials:
                            log.Info("Setting status to invalid credentials");
                            return new InvalidCredentialsStatus();

                        // None still gives the unknown error text, because a connection error was
                        // reported without any session error.
                        case StreamingSessionError.None:
                        case StreamingSessionError.Unknown:
                            log.Info("Setting status to unknown error");
                            return new TextStatus(Resources.VideoStatus_UnknownError);

                        default:
                            throw Asserter.FailException("Unexpected error: " + streamingSessionError);
                    }
                }

                // Surely the error didn't have anything to do with the streaming session. Use the default error message.
                log.Info("Setting status to internal connection error");

                return new TextStatus(Resources.VideoStatus_InternalConnectionError);
            }
        }

        // Note: The PressPlay connection is a unique instance. This means that the first message sent into
        // each instance is the ClientConnected message, followed by the stream end. That does, of course, not
        // tell you that the connection setup is OK; only that you haven't received an error message from that session.
        // As an example, starting from the second connection:
        // - Click to connect. On first cycle; no messages present
        // - The camera is disconnected. A Send Failed message is sent to the client.
        // - The client is restarted.
        // - Click to connect (again). On second cycle; the send failed message is the first message sent to the streaming
        // session, so it will be propagated.
        //
        // This means: No message is an 'all good' message; just as receiving only some messages don't mean that all is well.
        private void HandleStreamingClientConnected(object sender, StreamingClientConnectedEventArgs e)
        {
            lock (syncRoot)
            {
                // Events for other connection points, or events arriving after StopListening
                // cleared the point, are ignored.
                if (e.ConnectionPoint == currentConnectionPoint)
                {
                    log.Debug("Internal streaming connection established.");

                    isConnectedToStreamingSession = true;
                }
            }
        }

        private void HandleStreamingErrorOccurred(object sender, StreamingSessionErrorEventArgs e)
        {
            lock (syncRoot)
            {
                if (e.ConnectionPoint == currentConnectionPoint)
                {
                    log.Info("Streaming error occurred: {0}", e.Error);

                    // The last error wins. It is cleared only by StopListening or by the None,
                    // Paused and Playing states.
                    streamingSessionError = e.Error;
                }
            }
        }
    }
}
