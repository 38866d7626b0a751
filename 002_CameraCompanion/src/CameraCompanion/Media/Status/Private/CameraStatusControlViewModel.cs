namespace CameraCompanion.Media.Status.Private
{
    using Telvonex.Core.Logging;
    using CameraCompanion.Media.StreamingSessions;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Properties;
    using Telvonex.Core.Contracts;

    /// <summary>
    /// The view model for the camera status control.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Status.Private.StatusControlViewModelBase" />
    /// <seealso cref="CameraCompanion.Media.Status.Private.ICameraStatusControlViewModel" />
    internal class CameraStatusControlViewModel : StatusControlViewModelBase, ICameraStatusControlViewModel
    {
        #region Fields
        private readonly ILog log = Log.Create();

        /// <summary>
        /// The streaming session service.
        /// </summary>
        private readonly IStreamingSessionService streamingSessionService;

        /// <summary>
        /// The sync root.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// True if connected to streaming session, false otherwise.
        /// </summary>
        private bool isConnectedToStreamingSession;

        /// <summary>
        /// First connection error report status.
        /// </summary>
        private bool firstConnectionErrorReport = true;

        /// <summary>
        /// The server error.
        /// </summary>
        private StreamingSessionError streamingSessionError;

        /// <summary>
        /// The current connection point.
        /// </summary>
        private LiveConnectionPoint currentConnectionPoint;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraStatusControlViewModel"/> class.
        /// </summary>
        /// <param name="streamingSessionService">The streaming session service.</param>
        public CameraStatusControlViewModel(IStreamingSessionService streamingSessionService)
        {
            Parameter.RequiresNotNull(streamingSessionService, nameof(streamingSessionService));
            this.streamingSessionService = streamingSessionService;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the control is showing video or a status text.
        /// </summary>
        public bool IsShowingVideo
        {
            get
            {
                // Video counts as shown only when a status exists, IsWaiting is false, and the
                // status is not one of the five types listed here. EmptyStatus and PausedStatus,
                // for example, count as showing video.
                return this.Status != null && (this.Status is NoRecordingAvailableStatus) == false
                    && (this.Status is RecordingAvailableNoStreamingAllowedStatus) == false
                    && (this.Status is TextStatus) == false && (this.Status is InvalidCredentialsStatus) == false
                    && (this.Status is NoContactStatus) == false && this.IsWaiting == false;
            }
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Starts listening for connections and events from the local streaming session.
        /// </summary>
        /// <param name="connectionPoint">
        /// The connection point.
        /// </param>
        public void StartListening(LiveConnectionPoint connectionPoint)
        {
            // Handlers are detached first when a connection point is already set, so that calling
            // this again does not add each handler a second time.
            if (this.currentConnectionPoint != null)
            {
                this.streamingSessionService.ClientConnected -= this.HandleStreamingClientConnected;
                this.streamingSessionService.SessionErrorOccurred -= this.HandleStreamingErrorOccurred;
            }

            // The event handlers compare against this field under the same lock.
            lock (this.syncRoot)
            {
                this.currentConnectionPoint = connectionPoint;
            }

            // The connected flag and the stored session error are not reset here. Only
            // StopListening clears them.
            this.streamingSessionService.ClientConnected += this.HandleStreamingClientConnected;
            this.streamingSessionService.SessionErrorOccurred += this.HandleStreamingErrorOccurred;
        }

        /// <summary>
        /// Stops listening for connections and errors from the streaming session.
        /// </summary>
        public void StopListening()
        {
            // Handlers are detached before the state is reset. Until a client connects again, a
            // connection error is reported as an internal connection error.
            this.streamingSessionService.ClientConnected -= this.HandleStreamingClientConnected;
            this.streamingSessionService.SessionErrorOccurred -= this.HandleStreamingErrorOccurred;

            lock (this.syncRoot)
            {
                this.currentConnectionPoint = null;
                this.isConnectedToStreamingSession = false;
                this.streamingSessionError = StreamingSessionError.NoError;
            }
        }

        /// <summary>
        /// Reports connecting to camera.
        /// </summary>
        public void ReportConnecting()
        {
            // While IsWaiting is true, IsShowingVideo is false whatever the status is.
            this.Status = new EmptyStatus();
            this.IsWaiting = true;
        }

        /// <summary>
        /// Reports that the camera has been removed.
        /// </summary>
        public void ReportCameraRemoved()
        {
            this.log.Info("Camera has been removed");
            this.Status = new TextStatus(Resources.VideoStatus_CameraRemoved);
            this.IsWaiting = false;
        }

        /// <summary>
        /// Reports no contact with camera.
        /// </summary>
        public void ReportNoContact()
        {
            this.log.Info("Camera has no contact");
            this.Status = new NoContactStatus();
            this.IsWaiting = false;
        }

        /// <summary>
        /// Reports invalid credentials.
        /// </summary>
        public void ReportInvalidCredentials()
        {
            this.log.Info("Camera has invalid credentials");
            this.Status = new InvalidCredentialsStatus();
            this.IsWaiting = false;
        }

        /// <summary>
        /// Reports the video control status.
        /// </summary>
        public void ReportVideoControlStatus(ActualState videoControlState)
        {
            // This is cleared first, so only the still-loading states below set it back.
            // GetConnectionErrorStatus may also set it.
            this.IsWaiting = false;

            this.log.Info("Video control status: {0}", videoControlState);

            switch (videoControlState)
            {
                case ActualState.None:
                case ActualState.Stopped:
                case ActualState.Playing:
                    this.Status = new EmptyStatus();
                    // A normal state re-arms the grace period, so the next connection error counts
                    // as the first one again.
                    this.firstConnectionErrorReport = true;
                    break;

                case ActualState.Connecting:
                case ActualState.NotReady:
                case ActualState.MediaEnded:
                    this.Status = new EmptyStatus();
                    this.IsWaiting = true;
                    break;

                case ActualState.Paused:
                    this.Status = new PausedStatus();
                    this.firstConnectionErrorReport = true;
                    break;

                case ActualState.ConnectionError:
                    // This may return the current Status unchanged and set IsWaiting to true.
                    this.Status = this.GetConnectionErrorStatus();
                    break;

                case ActualState.DecoderError:
                    this.Status = new TextStatus(Resources.VideoStatus_DecoderError);
                    break;

                case ActualState.RenderingError:
                    this.Status = new TextStatus(Resources.VideoStatus_RenderingError);
                    break;

                case ActualState.MediaComponentError:
                    this.Status = new TextStatus(Resources.VideoStatus_MediaComponentsError);
                    break;

                case ActualState.NoAudioHardware:
                    // Missing audio hardware shows no status text.
                    this.Status = new EmptyStatus();
                    break;

                default:
                    // An unknown state only asserts. Status stays as it was and IsWaiting stays
                    // false.
                    Asserter.Fail("Unknown status: " + videoControlState);
                    break;
            }
        }

        /// <summary>
        /// Reports that no Streaming is allowed
        /// </summary>
        public void ReportNoStreamingAllowed()
        {
            this.IsWaiting = false;
            this.Status = new NoStreamingAllowedStatus();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the connection error status.
        /// </summary>
        private CameraStatusBase GetConnectionErrorStatus()
        {
            // The flags read here are written by the event handlers under the same lock.
            lock (this.syncRoot)
            {
                // Two cases can happen:
                // 1) Connection to local server was aborted. This is caused when streaming session was terminated, due to camera logoff (firmware upgrade or indirect logoff) or camera removal.
                // 2) Other connection errors. Report to to user.
                if (this.isConnectedToStreamingSession)
                {
                    // A specific status comes only from the last session error of a connection
                    // point whose internal client has connected. Otherwise the code falls through
                    // to the internal connection error.
                    switch (this.streamingSessionError)
                    {
                        case StreamingSessionError.NoContact:
                            this.log.Info("Setting status to no contact");
                            return new NoContactStatus();

                        case StreamingSessionError.UnauthorizedAccess:
                            this.log.Info("Setting status to invalid credentials");
                            return new InvalidCredentialsStatus();

                        case StreamingSessionError.NoError:
                        case StreamingSessionError.Unknown:
                            this.log.Info("Setting status to unknown error");
                            // The first unknown error after a normal state keeps the current
                            // status and shows waiting; the next one shows text. For example:
                            // Playing, then ConnectionError shows waiting, then a second
                            // ConnectionError shows the unknown error text.
                            if (this.firstConnectionErrorReport)
                            {
                                this.firstConnectionErrorReport = false;
                                this.IsWaiting = true;
                                return this.Status;
                            }

                            return new TextStatus(Resources.VideoStatus_UnknownError);

                        default:
                            // This throws from inside the lock, and ReportVideoControlStatus does
                            // not catch it.
                            throw Asserter.FailException("Unexpected error: " + this.streamingSessionError);
                    }
                }

                this.log.Info("Setting status to internal connection error");
                return new TextStatus(Resources.VideoStatus_InternalConnectionError);
            }
        }

        /// <summary>
        /// Handles the streaming client connected event.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void HandleStreamingClientConnected(object sender, StreamingClientConnectedEventArgs e)
        {
            lock (this.syncRoot)
            {
                // Connections for other connection points are ignored. The flag is cleared only by
                // StopListening.
                if (e.ConnectionPoint == this.currentConnectionPoint)
                {
                    this.log.Debug("Internal streaming connection established.");
                    this.isConnectedToStreamingSession = true;
                }
            }
        }

        /// <summary>
        /// Handles the streaming error occurred event.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void HandleStreamingErrorOccurred(object sender, StreamingSessionErrorEventArgs e)
        {
            lock (this.syncRoot)
            {
                // The last matching error is kept until it is overwritten or StopListening resets
                // it.
                if (e.ConnectionPoint == this.currentConnectionPoint)
                {
                    this.log.Debug("Streaming error occurred: {0}", e.Error);
                    this.streamingSessionError = e.Error;
                }
            }
        }

        #endregion
    }
}
