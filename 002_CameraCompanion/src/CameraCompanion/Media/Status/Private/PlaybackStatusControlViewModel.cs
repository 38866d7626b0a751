/*
 * Turns search results, video control states and streaming session events into one Status object
 * and an IsWaiting flag for the playback status panel. Callers push progress through the Report
 * methods, which replace Status and track whether playback has been active. Between StartListening
 * and StopListening, the streaming session service's connection and error events for the current
 * connection point are recorded under a lock. When the video control reports a connection error or
 * the end of media, those recorded facts choose a more specific status: no contact, invalid
 * credentials, unknown error or internal connection error.
 */
namespace CameraCompanion.Media.Status.Private
{
	using Telvonex.Core.Contracts;
	using Telvonex.Core.Logging;

	using CameraCompanion.Media.StreamingSessions;
	using CameraCompanion.Media.Video;
	using CameraCompanion.Recordings.Playback;

	/// <summary>
	///     The view model for handling the VideoControl status panel.
	/// </summary>
	internal class PlaybackStatusControlViewModel : StatusControlViewModelBase, IPlaybackStatusControlViewModel
	{
		#region Fields

		private readonly IStreamingSessionService streamingSessionService;
		private readonly ILog log = Telvonex.Core.Logging.Log.Create();
		/// <summary>
		/// Guards currentConnectionPoint, isConnectedToStreamingSession and streamingSessionError,
		/// which are touched both by the event handlers and by StartListening, StopListening and
		/// GetConnectionErrorStatus.
		/// </summary>
		private readonly object syncRoot = new object();
		private bool isConnectedToStreamingSession;
		private StreamingSessionError streamingSessionError;
		private PlaybackConnectionPoint currentConnectionPoint;
		/// <summary>
		/// Set once the video control is connecting, playing or paused; a later Stopped state only
		/// shows StoppedStatus while this is true.
		/// </summary>
		private bool isPlaybackActive;
		/// <summary>
		/// Null until the first ReportSearchResult; ActualState.MediaEnded reads it to decide
		/// whether the status from the search should be kept.
		/// </summary>
		private SchedulerResult? previousSearchResult;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		///     Initializes a new instance of the <see cref="PlaybackStatusControlViewModel" /> class.
		/// </summary>
		/// <param name="streamingSessionService">
		///     The streaming session service.
		/// </param>
		public PlaybackStatusControlViewModel(IStreamingSessionService streamingSessionService)
		{
			Parameter.RequiresNotNull(streamingSessionService, nameof(streamingSessionService));

			this.streamingSessionService = streamingSessionService;

			// To reliably identify if there is a recording.
			Status = new NoRecordingAvailableStatus();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// False for a null Status and for every placeholder or error status listed; true for
		/// states such as PlayingStatus, PausedStatus, StoppedStatus or PlaybackSpeedStatus.
		/// </summary>
		public bool IsShowingVideo
		{
			get
			{
				return Status != null &&
				       !(Status is NoRecordingAvailableStatus || Status is RecordingAvailableNoStreamingAllowedStatus ||
				         Status is TextStatus || Status is InvalidCredentialsStatus || Status is NoContactStatus || Status is EmptyStatus);
			}
		}

		public bool HasStreamingSessionError
		{
			get
			{
				return streamingSessionError != StreamingSessionError.NoError;
			}
		}

		public void StartListening(PlaybackConnectionPoint connectionPoint)
		{
			this.log.Debug("Start listening");

			lock (this.syncRoot)
			{
				// Stored before subscribing so that events arriving right after subscription are
				// compared against the right connection point.
				this.currentConnectionPoint = connectionPoint;
			}

			this.streamingSessionService.ClientConnected += HandleStreamingClientConnected;
			this.streamingSessionService.SessionErrorOccurred += HandleStreamingErrorOccurred;
		}

		public void StopListening()
		{
			this.log.Debug("Stop listening");

			this.streamingSessionService.ClientConnected -= HandleStreamingClientConnected;
			this.streamingSessionService.SessionErrorOccurred -= HandleStreamingErrorOccurred;

			lock (this.syncRoot)
			{
				// With these reset, a later connection error falls back to the internal connection
				// error text until a new session connects.
				this.currentConnectionPoint = null;
				this.isConnectedToStreamingSession = false;
				this.streamingSessionError = StreamingSessionError.NoError;
			}
		}

		public void StopProgress()
		{
			IsWaiting = false;
		}

		public void ReportSearching()
		{
			this.log.Debug("Searching");

			IsWaiting = true;
			Status = new EmptyStatus();
			this.isPlaybackActive = false;
		}

		public void ReportNoRecording()
		{
			if (Status is InvalidCredentialsStatus)
			{
				// The camera is not accessible using the current credentials.
				// Don't override this status with a "no recording" status.
				return;
			}

			this.log.Debug("No recording available");

			Status = new NoRecordingAvailableStatus();
			this.isPlaybackActive = false;
			IsWaiting = false;
		}

		/// <summary>
		/// Clears the spinner and remembers the result for the MediaEnded case; RecordingsFound
		/// leaves Status untouched and Canceled restarts the searching state.
		/// </summary>
		public void ReportSearchResult(SchedulerResult schedulerResult)
		{
			IsWaiting = false;
			this.previousSearchResult = schedulerResult;

			switch (schedulerResult)
			{
				case SchedulerResult.NoRecordingsFound:
					Status = new NoRecordingAvailableStatus();
					break;
				case SchedulerResult.NoContact:
					Status = new NoContactStatus();
					break;
				case SchedulerResult.InvalidCredentials:
					Status = new InvalidCredentialsStatus();
					break;
				case SchedulerResult.VapixError:
					Status = new TextStatus(Properties.Resources.SearchStatus_Failed);
					break;
				case SchedulerResult.Canceled:

					// A previous playback query was canceled. Let's search again.
					ReportSearching();
					break;
				case SchedulerResult.Incapable:
					Status = new TextStatus(Properties.Resources.SearchStatus_Incapable);
					break;
				case SchedulerResult.RecordingsFound:

					// Leave it to the video control to notify this.
					break;
				default:
					Asserter.Fail("Unhandled result type: {0}", schedulerResult);
					break;
			}
		}

		public void ReportVideoControlStatus(ActualState videoControlState)
		{
			this.log.Info("Video control status: {0}", videoControlState);

			IsWaiting = false;

			// IsWaiting is cleared first, so only Connecting and NotReady leave the spinner
			// showing.
			switch (videoControlState)
			{
				case ActualState.None:
					Status = new EmptyStatus();
					this.streamingSessionError = StreamingSessionError.NoError;
					break;
				case ActualState.Connecting:
				case ActualState.NotReady:
					Status = new EmptyStatus();

					IsWaiting = true;
					this.isPlaybackActive = true;
					break;
				case ActualState.ConnectionError:
					Status = GetConnectionErrorStatus();
					this.isPlaybackActive = false;
					break;
				case ActualState.DecoderError:
					Status = new TextStatus(Properties.Resources.VideoStatus_DecoderError);
					this.isPlaybackActive = false;
					break;
				case ActualState.RenderingError:
					Status = new TextStatus(Properties.Resources.VideoStatus_RenderingError);
					this.isPlaybackActive = false;
					break;
				case ActualState.MediaComponentError:
					Status = new TextStatus(Properties.Resources.VideoStatus_MediaComponentsError);
					this.isPlaybackActive = false;
					break;
				case ActualState.NoAudioHardware:
					Status = new EmptyStatus();
					this.isPlaybackActive = false;
					break;
				case ActualState.MediaEnded:
					// If the search found nothing, for example NoContact, the status it set stays
					// in place; otherwise a reported session error outranks the plain no recording
					// status.
					if (!this.previousSearchResult.HasValue || this.previousSearchResult == SchedulerResult.RecordingsFound)
					{
						Status = HasStreamingSessionError ? GetConnectionErrorStatus() : new NoRecordingAvailableStatus();
					}

					this.isPlaybackActive = false;
					break;
				case ActualState.Paused:
					Status = new PausedStatus();
					this.isPlaybackActive = true;
					this.streamingSessionError = StreamingSessionError.NoError;
					break;
				case ActualState.Playing:
					Status = new PlayingStatus();
					this.isPlaybackActive = true;
					this.streamingSessionError = StreamingSessionError.NoError;
					break;
				case ActualState.Stopped:
					// Without active playback, the status already shown, such as a search error,
					// is not replaced.
					if (this.isPlaybackActive)
					{
						Status = new StoppedStatus();
					}

					break;
				default:
					Asserter.Fail("Unknown status: " + videoControlState);
					break;
			}
		}

		public void ReportNoStream()
		{
			this.log.Info("Setting status to no stream allowed");

			Status = new RecordingAvailableNoStreamingAllowedStatus();
			this.isPlaybackActive = false;
		}

		public void ClearStatus()
		{
			Status = new EmptyStatus();
		}

		/// <summary>
		/// Replaces any current status, including an error, with the speed indicator.
		/// </summary>
		public void ReportSpeedRatio(double speedRatio)
		{
			Status = new PlaybackSpeedStatus(speedRatio);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Only when the internal session has connected is its error used; NoError falls through to
		/// the same unknown error text as Unknown, and a session that never connected yields the
		/// internal connection error.
		/// </summary>
		private CameraStatusBase GetConnectionErrorStatus()
		{
			lock (this.syncRoot)
			{
				if (this.isConnectedToStreamingSession)
				{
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
							return new TextStatus(Properties.Resources.VideoStatus_UnknownError);
						default:
							throw Asserter.FailException("Unexpected error: " + this.streamingSessionError);
					}
				}

				this.log.Info("Setting status to internal connection error");
				return new TextStatus(Properties.Resources.VideoStatus_InternalConnectionError);
			}
		}
		#endregion

		private void HandleStreamingClientConnected(object sender, StreamingClientConnectedEventArgs e)
		{
			lock (this.syncRoot)
			{
				// Events for any other connection point, including those after StopListening nulls
				// the field, are ignored.
				if (e.ConnectionPoint == this.currentConnectionPoint)
				{
					this.log.Debug("Internal streaming connection established.");

					this.isConnectedToStreamingSession = true;
				}
			}
		}

		private void HandleStreamingErrorOccurred(object sender, StreamingSessionErrorEventArgs e)
		{
			lock (this.syncRoot)
			{
				// The error is only stored here; it takes effect when a later connection error or
				// MediaEnded report reads it.
				if (e.ConnectionPoint == this.currentConnectionPoint)
				{
					this.log.Info("Streaming error occurred: {0}", e.Error);

					this.streamingSessionError = e.Error;
				}
			}
		}
	}
}
