/*
 * Turns camera and video player states into a status object and a waiting flag for a camera view.
 * StartListening ties the view model to one live connection point and subscribes to the streaming
 * session service. Its handlers record, under syncRoot, whether the internal streaming connection
 * reached that point and the last session error for it. When the player reports ConnectionError,
 * GetConnectionErrorStatus uses those recorded values to pick a specific message. StopListening
 * unsubscribes and clears the recorded state.
 */
using CameraCompanion.Components.Media;
using CameraCompanion.Components.Status;
using CameraCompanion.Properties;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Services.Components.StreamingSessions;

namespace CameraCompanion.Components.LiveView
{
    public class CameraStatusControlViewModel : StatusControlViewModelBase, ICameraStatusControlViewModel
    {
        private readonly ILog log = Log.Create();
        private readonly IStreamingSessionService streamingSessionService;
        /// <summary>
        /// Guards the connection point, connected flag and error, which both the service's event
        /// handlers and the status methods touch.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Lets the first unknown or no-transmission error be shown as waiting, not as an error. It
        /// is reset to true whenever the player reaches Stopped, Paused, None or Playing.
        /// </summary>
        private bool firstConnectionErrorReport = true;
        /// <summary>
        /// Set only by a client-connected event for the current connection point, and cleared by
        /// StopListening.
        /// </summary>
        private bool isConnectedToStreamingSession;
        private StreamingSessionError streamingSessionError;
        /// <summary>
        /// Event arguments are compared against this with == so that events for other connection
        /// points are ignored.
        /// </summary>
        private LiveConnectionPoint currentConnectionPoint;

        public CameraStatusControlViewModel(IStreamingSessionService streamingSessionService)
        {
            Parameter.RequiresNotNull(streamingSessionService, "streamingSessionService");

            this.streamingSessionService = streamingSessionService;
        }

        public void StartListening(LiveConnectionPoint connectionPoint)
        {
            // Removing the handlers before adding them again keeps one subscription per service
            // event when switching points. Only the point is replaced here; the recorded flag and
            // error carry over.
            if (currentConnectionPoint != null)
            {
                streamingSessionService.ClientConnected -= HandleStreamingClientConnected;
                streamingSessionService.SessionErrorOccurred -= HandleStreamingErrorOccurred;
            }

            lock (syncRoot)
            {
                // Written under the same lock the handlers use when comparing against it.
                currentConnectionPoint = connectionPoint;
            }

            streamingSessionService.ClientConnected += HandleStreamingClientConnected;
            streamingSessionService.SessionErrorOccurred += HandleStreamingErrorOccurred;
        }

        public void StopListening()
        {
            streamingSessionService.ClientConnected -= HandleStreamingClientConnected;
            streamingSessionService.SessionErrorOccurred -= HandleStreamingErrorOccurred;

            lock (syncRoot)
            {
                currentConnectionPoint = null;
                isConnectedToStreamingSession = false;
                streamingSessionError = default(StreamingSessionError);
            }
        }

        public void ReportConnecting()
        {
            Status = new EmptyStatus();
            IsWaiting = true;
        }

        public void ReportCameraRemoved()
        {
            log.Info("Camera has been removed");
            Status = new TextStatus(Resources.VideoStatus_CameraRemoved);
            IsWaiting = false;
        }

        public void ReportNoContact()
        {
            log.Info("Camera has no contact");
            Status = new NoContactStatus();
            IsWaiting = false;
        }

        public void ReportInvalidCredentials()
        {
            log.Info("Camera has invalid credentials");
            Status = new InvalidCredentialsStatus();
            IsWaiting = false;
        }

        /// <summary>
        /// IsWaiting is cleared first, so it stays true afterwards only for Connecting, NotReady
        /// and MediaEnded, or for a connection error being absorbed.
        /// </summary>
        public void ReportVideoControlStatus(ActualState videoControlState)
        {
            IsWaiting = false;
            log.Info("Video control status: {0}", videoControlState);

            switch (videoControlState)
            {
                case ActualState.Connecting:
                case ActualState.NotReady:
                case ActualState.MediaEnded:
                    Status = new EmptyStatus();
                    IsWaiting = true;
                    break;
                case ActualState.Stopped:
                    Status = new StoppedStatus();
                    // Any of these settled states re-arms the one-time tolerance for the next
                    // connection error.
                    firstConnectionErrorReport = true;
                    break;
                case ActualState.Paused:
                    Status = new PausedStatus();
                    firstConnectionErrorReport = true;
                    break;
                case ActualState.None:
                case ActualState.Playing:
                    Status = new EmptyStatus();
                    firstConnectionErrorReport = true;
                    break;
                case ActualState.ConnectionError:
                    Status = GetConnectionErrorStatus();
                    break;
                case ActualState.DecoderError:
                    Status = new TextStatus(Resources.VideoStatus_DecoderError);
                    break;
                case ActualState.RenderingError:
                    Status = new TextStatus(Resources.VideoStatus_RenderingError);
                    break;
                case ActualState.MediaComponentError:
                    Status = new TextStatus(Resources.VideoStatus_MediaComponentsError);
                    break;
                case ActualState.NoAudioHardware:
                    Status = new EmptyStatus();
                    break;
                default:
                    // An unrecognised state only asserts and leaves Status as it was.
                    Asserter.Fail("Unknown status: " + videoControlState);
                    break;
            }
        }

        public void ReportNoStreamingAllowed()
        {
            IsWaiting = false;
            Status = new NoStreamingAllowedStatus();
        }

        /// <summary>
        /// With no internal streaming connection recorded, the result is always the internal
        /// connection error text, whatever error was stored. When connected, the stored error
        /// decides. Example: the first Unknown error sets the flag false and IsWaiting true, and
        /// returns the current Status unchanged. A second ConnectionError before any Playing,
        /// Stopped, Paused or None state returns the unknown error text.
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
                        case StreamingSessionError.NotAuthorized:
                            log.Info("Setting status to invalid credentials");
                            return new InvalidCredentialsStatus();
                        case StreamingSessionError.NoTransmission:
                        case StreamingSessionError.Unknown:
                            log.Info("Setting status to unknown error");
                            if (firstConnectionErrorReport)
                            {
                                firstConnectionErrorReport = false;
                                IsWaiting = true;
                                return Status;
                            }
                            else
                            {
                                return new TextStatus(Resources.VideoStatus_UnknownError);
                            }

                        default:
                            // Any other stored error value throws from inside the lock, and Status
                            // is not assigned.
                            throw Asserter.FailException("Unexpected error: " + streamingSessionError);
                    }
                }
                log.Info("Setting status to internal connection error");
                return new TextStatus(Resources.VideoStatus_InternalConnectionError);
            }
        }

        private void HandleStreamingClientConnected(object sender, StreamingClientConnectedEventArgs e)
        {
            lock (syncRoot)
            {
                // Events from the shared service for any other connection point are dropped.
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
                    log.Debug("Streaming error occurred: {0}", e.Error);
                    streamingSessionError = e.Error;
                }
            }
        }
    }
}
