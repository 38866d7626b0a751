/*
 * Plays one camera's recording in a video control by registering a playback connection point with
 * the streaming-session service and giving the video a URL for it. Each ChangeRecordingClip or
 * ChangePosition builds a fresh connection point and unregisters the previous one after a delay.
 * The playback service's state drives RequestedState: playing and paused pass through, stopped
 * disconnects. The video writes Position back as it plays, which stamps lastFrameTime for
 * TimeSinceLastFrame, and AbsolutePosition adds that offset to the recording's start. The clip,
 * connection point, position and frame time are shared under syncRoot, while bound properties and
 * events are raised outside it.
 */
using System;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.Dewarp;
using Telvonex.Vapix;
using Telvonex.UI.Mvvm;
using LantaRia;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// The video of one camera's recording in the recordings workspace (the main video or a thumbnail): plays a recording
    /// clip from a position through a playback connection point of the local streaming-session server, which streams the
    /// recording from the camera; follows the playback's play and pause, and tells its position as the video plays.
    /// </summary>
    internal class PlaybackVideoControlViewModel : ViewModelBase, IPlaybackVideoControlViewModel
    {
        /// <summary>
        /// How long a replaced or dropped connection point stays registered before Unregister
        /// removes it.
        /// </summary>
        private static readonly TimeSpan UnregisterDelay = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Frame rate given to the connection point when the recording reports none (zero or less).
        /// </summary>
        private const double DefaultFrameRate = 30;

        private readonly IStreamingSessionService streamingSessionService;
        private readonly IUrlBuilder urlBuilder;
        private readonly IPlaybackService playbackService;
        private readonly IDeviceParametersCache parametersCache;
        private readonly IPlaybackStatusControlViewModel statusControlViewModel;
        private readonly bool isThumbnail;
        /// <summary>
        /// Main video and thumbnail take their limit from separate injected settings, chosen once
        /// here by isThumbnail.
        /// </summary>
        private readonly double frameRateLimit;
        private readonly ILog log = Log.Create();
        /// <summary>
        /// Guards recordingClip, connectionPoint, position and lastFrameTime, which the video's
        /// position updates, the playback service's event and callers can reach from different
        /// threads.
        /// </summary>
        private readonly object syncRoot = new object();

        private RecordingClip recordingClip;
        private PlaybackConnectionPoint connectionPoint;
        private TimeSpan position;
        /// <summary>
        /// Null from each connect until the video reports its first position; TimeSinceLastFrame
        /// returns null meanwhile.
        /// </summary>
        private DateTime? lastFrameTime;
        private EventHandler<EventArgs> unloaded;

        public PlaybackVideoControlViewModel(
            PlaybackVideoParameters parameters,
            IStreamingSessionService streamingSessionService,
            IUrlBuilder urlBuilder,
            IPlaybackService playbackService,
            IFrameRateLimitMainPlayback frameRateLimitMainPlayback,
            IFrameRateLimitThumbnailPlayback frameRateLimitThumbnailPlayback,
            IDeviceParametersCache parametersCache)
        {
            Parameter.RequiresNotNull(parameters, "parameters");
            Parameter.RequiresNotNull(streamingSessionService, "streamingSessionService");
            Parameter.RequiresNotNull(urlBuilder, "urlBuilder");
            Parameter.RequiresNotNull(playbackService, "playbackService");

            this.streamingSessionService = streamingSessionService;
            this.urlBuilder = urlBuilder;
            this.playbackService = playbackService;
            this.parametersCache = parametersCache;
            statusControlViewModel = parameters.StatusControlViewModel;
            isThumbnail = parameters.IsThumbnail;
            frameRateLimit = isThumbnail ? frameRateLimitThumbnailPlayback.Value : frameRateLimitMainPlayback.Value;
            recordingClip = parameters.RecordingClip;
            Camera = parameters.Camera;
            // The playback's speed is copied once at construction.
            SpeedRatio = playbackService.SpeedRatio;
            TiltOrientation = TiltOrientation.NotApplicable;

            // Removed again in OnUnloaded; until then play, pause and stop of the playback reach
            // this video through PlaybackStateChanged.
            playbackService.CurrentStateChanged += PlaybackStateChanged;
        }

        public event EventHandler<EventArgs> PositionChanged;

        public event EventHandler<EventArgs> PlaybackEnded;

        event EventHandler<EventArgs> IPlaybackVideoControlViewModel.Unloaded
        {
            add { unloaded += value; }
            remove { unloaded -= value; }
        }

        public Camera Camera { get; private set; }

        public ActualState ActualState
        {
            get { return Get<ActualState>(); }
            set
            {
                // Setting the same state again does nothing, so the log line and PlaybackEnded
                // come once per change, e.g. two MediaEnded reports in a row raise one event.
                if (ActualState == value)
                {
                    return;
                }

                Set(value);
                log.Debug("Playback video of {0}: {1}", Camera, value);
                if (value == ActualState.MediaEnded)
                {
                    RaiseEvent(PlaybackEnded);
                }
            }
        }

        public Uri ConnectionUrl
        {
            get { return Get<Uri>(); }
            set { Set(value); }
        }

        public bool IsStreamError
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the position in the recording, measured from its start: set by the video as it plays.
        /// </summary>
        public TimeSpan Position
        {
            get
            {
                lock (syncRoot)
                {
                    return position;
                }
            }

            set
            {
                lock (syncRoot)
                {
                    // An unchanged position is not counted as a new frame: no lastFrameTime stamp
                    // and no PositionChanged.
                    if (position == value)
                    {
                        return;
                    }

                    position = value;
                    // Stamped under the same lock as position, so TimeSinceLastFrame always
                    // matches the last position taken.
                    lastFrameTime = DateTime.UtcNow;
                }

                // The bound property and the event run after the lock is released, so handlers do
                // not run while syncRoot is held.
                Set(value);
                RaiseEvent(PositionChanged);
            }
        }

        public DateTime AbsolutePosition
        {
            get
            {
                lock (syncRoot)
                {
                    // Measured from the whole recording's start, not the clip's: a recording
                    // starting 10:00:00 at position 00:02:30 gives 10:02:30.
                    return recordingClip.RecordingStartTime + position;
                }
            }
        }

        public RequestedState RequestedState
        {
            get { return Get<RequestedState>(); }
            set { Set(value); }
        }

        public double SpeedRatio
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public int Volume
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public bool HasAudio
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public H264QualityMode QualityMode
        {
            get { return Get<H264QualityMode>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets a value indicating whether the video is dewarped: a fisheye camera's, which has a tilt orientation.
        /// </summary>
        public bool IsDewarpEffectSupported
        {
            get { return TiltOrientation != TiltOrientation.NotApplicable; }
        }

        /// <summary>
        /// Gets or sets the view of the dewarped video, as the view's dewarp behaviour gives it back (null while the whole
        /// fisheye picture is shown).
        /// </summary>
        public DewarpData DewarpData
        {
            get { return Get<DewarpData>(); }
            set { Set(value); }
        }

        public TiltOrientation TiltOrientation
        {
            get { return Get<TiltOrientation>(); }
            set
            {
                Set(value);
                // IsDewarpEffectSupported is derived from TiltOrientation, so its binding has to
                // be told whenever TiltOrientation is set.
                OnPropertiesChanged(() => IsDewarpEffectSupported);
            }
        }

        public bool ReuseControl
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets a value indicating whether the keyboard is left alone: a thumbnail takes no keys.
        /// </summary>
        public bool DisableDewarpKeyboardCapturing
        {
            get { return isThumbnail; }
        }

        public bool IsPlayingRecording(RecordingClip otherRecordingClip)
        {
            lock (syncRoot)
            {
                // Matched by recording ID, so another clip of the same recording counts as
                // playing; false once Disconnect has cleared the connection point.
                return otherRecordingClip != null && connectionPoint != null && recordingClip.RecordingId == otherRecordingClip.RecordingId;
            }
        }

        public void ChangeRecordingClip(RecordingClip newRecordingClip, TimeSpan newPosition)
        {
            if (newRecordingClip == null)
            {
                throw new ArgumentNullException("newRecordingClip");
            }

            lock (syncRoot)
            {
                // The clip is swapped under the lock that Connect takes next to read the recording
                // for the new configuration.
                recordingClip = newRecordingClip;
            }

            Connect(newPosition);
        }

        public void ChangePosition(TimeSpan newPosition)
        {
            Connect(newPosition);
        }

        public TimeSpan? TimeSinceLastFrame()
        {
            lock (syncRoot)
            {
                return lastFrameTime.HasValue ? DateTime.UtcNow - lastFrameTime.Value : null;
            }
        }

        /// <summary>
        /// Takes the camera's tilt orientation from the parameters cache.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            // A removed camera or a VAPIX failure is only logged; TiltOrientation then keeps
            // NotApplicable from the constructor and the video is not dewarped.
            try
            {
                TiltOrientation = (await parametersCache.GetParametersAsync(Camera.Id)).TiltOrientation;
            }
            catch (CameraRemovedException exception)
            {
                log.Info("Camera {0} was removed when retrieving its tilt orientation, {1}", Camera, exception);
            }
            catch (VapixException exception)
            {
                log.Info("Exception when retrieving the tilt orientation of {0}, {1}", Camera, exception);
            }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            log.Info("Unloaded: stopping the playback of {0}", Camera);
            // Unsubscribed before disconnecting, so a later playback state change no longer drives
            // this video.
            playbackService.CurrentStateChanged -= PlaybackStateChanged;
            Disconnect();
            RaiseEvent(unloaded);
        }

        /// <summary>
        /// Streams the recording from the position: a new connection point, whose URL the video opens, in place of the one
        /// before.
        /// </summary>
        private void Connect(TimeSpan newPosition)
        {
            PlaybackConnectionPoint previous;
            PlaybackConnectionPoint next;
            lock (syncRoot)
            {
                var recording = recordingClip.Recording;
                // The configuration spans the whole recording, its start and length, with the
                // position as offset: for a recording 10:00 to 10:30 and a position of 00:05:00
                // the stream starts at 10:05. The clip's own bounds are not passed.
                var configuration = new PlaybackConfiguration(recording.RecordingId, recording.StartTime, recording.StopTime - recording.StartTime, newPosition);
                next = new PlaybackConnectionPoint(
                    new MediaServerInformation(Camera.Address, Camera.Port, Camera.Credentials, Camera.VideoSourceIndex),
                    Guid.NewGuid(),
                    information => { },
                    configuration,
                    frameRateLimit,
                    recording.FrameRate > 0 ? recording.FrameRate : DefaultFrameRate);

                // The swap happens under the lock; the previous point stays registered until
                // Unregister removes it at the end.
                previous = connectionPoint;
                connectionPoint = next;
                position = newPosition;
                // Cleared so TimeSinceLastFrame waits for the new stream rather than timing from
                // the old stream's last frame.
                lastFrameTime = null;
            }

            log.Info("Playing recording {0} of {1} from {2}", next.PlaybackConfiguration.RecordingIdentifier, Camera, newPosition);
            // Registered and watched by the status control before the URL is published, so the
            // point exists when the video opens it.
            streamingSessionService.RegisterConnectionPoint(next);
            statusControlViewModel.StartListening(next);

            // Raised through Set rather than the Position setter: the bound value moves, but
            // PositionChanged and the lastFrameTime stamp wait for the video to report a real
            // position.
            Set(newPosition, "Position");
            // Going through null gives the binding two changes, so the video drops the old stream
            // before it opens the new URL.
            ConnectionUrl = null;
            ConnectionUrl = urlBuilder.CreatePlaybackUrl(next.Identifier, newPosition);
            // A paused playback starts the new stream paused; any other state, stopped included,
            // requests play.
            RequestedState = playbackService.CurrentState == PlaybackState.Paused ? RequestedState.Pause : RequestedState.Play;

            // The old point is retired only after the new one is registered and published.
            Unregister(previous);
        }

        private void Disconnect()
        {
            PlaybackConnectionPoint previous;
            lock (syncRoot)
            {
                previous = connectionPoint;
                connectionPoint = null;
            }

            ConnectionUrl = null;
            RequestedState = RequestedState.Stop;
            // The status control is told to stop only when a point was active, so a second
            // Disconnect does no status work.
            if (previous != null)
            {
                statusControlViewModel.StopListening();
            }

            Unregister(previous);
        }

        // The video may still be reading the old stream for a moment.
        private void Unregister(PlaybackConnectionPoint previous)
        {
            if (previous != null)
            {
                // Not awaited: Connect and Disconnect return at once while the old point stays
                // registered for UnregisterDelay, long enough for the video to finish reading the
                // old stream.
                TaskBuilder.Delay(UnregisterDelay)
                    .Then(() => streamingSessionService.UnregisterConnectionPoint(previous))
                    .FailOnFaulted();
            }
        }

        private void PlaybackStateChanged(object sender, EventArgs e)
        {
            // Any other state leaves RequestedState and the connection as they are.
            switch (playbackService.CurrentState)
            {
                case PlaybackState.Playing:
                    RequestedState = RequestedState.Play;
                    break;
                case PlaybackState.Paused:
                    RequestedState = RequestedState.Pause;
                    break;
                case PlaybackState.Stopped:
                    Disconnect();
                    break;
            }
        }

        private void RaiseEvent(EventHandler<EventArgs> handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
