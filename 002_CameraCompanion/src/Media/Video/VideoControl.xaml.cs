/*
 * A WPF user control that wraps the XAML-declared videoElement and drives it through dependency
 * properties. Most change callbacks pass settings (volume, speed, quality, decoding, adapter,
 * dewarp) straight to the element. Setting ConnectionUrl starts an asynchronous open through
 * BeginOpen and VideoOpened, and setting it to null closes the stream. RequestedState works as a
 * one-shot command: ChangeVideoState carries it out once the stream is connected, or VideoOpened
 * carries it out when a pending open completes, and both then reset it to NoChange. Element events
 * update ActualState and IsStreamError, and a timer copies the element's position back into
 * Position, with ignorePositionUpdates stopping that write-back from causing a seek.
 */
#pragma warning disable 1591

using Common.DependencyInjection;
namespace CameraCompanion.Media.Video
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using LantaRia;

    using ValleRa;

    using CameraCompanion.Media.Video.Private;

    /// <summary>
    /// Control for showing video.
    /// </summary>
    public partial class VideoControl : UserControl
    {
        /// <summary>
        /// Given to every instance's element as its DewarpOutputHeight in the constructor.
        /// </summary>
        private const int DewarpOutputHeight = 768;

        /// <summary>
        /// Its callback runs ChangeVideoState, which resets the value to NoChange after acting on
        /// it. Setting the same command again therefore counts as a change and runs again.
        /// </summary>
        private static readonly DependencyProperty RequestedStateProperty = DependencyProperty.Register(
            "RequestedState",
            typeof(RequestedState),
            typeof(VideoControl),
            new PropertyMetadata(RequestedStatePropertyChanged));

        /// <summary>
        /// Mirrored into the element's UseDewarpingTransform. Callbacks only run on a real change,
        /// so the default false is never pushed to the element.
        /// </summary>
        private static readonly DependencyProperty IsDewarpSupportedProperty =
            DependencyProperty.Register(
                "IsDewarpSupported",
                typeof(bool),
                typeof(VideoControl),
                new PropertyMetadata(IsDewarpSupportedPropertyChanged));

        /// <summary>
        /// Has no change callback. It is an output: the control writes it from element state
        /// events, MediaEnded, OpenVideo and HandleErrorState.
        /// </summary>
        private static readonly DependencyProperty ActualStateProperty = DependencyProperty.Register(
            "ActualState",
            typeof(ActualState),
            typeof(VideoControl));

        /// <summary>
        /// A non-null value opens that stream. Null closes the current one and may mark the control
        /// as disconnected.
        /// </summary>
        private static readonly DependencyProperty ConnectionUrlProperty = DependencyProperty.Register(
            "ConnectionUrl",
            typeof(Uri),
            typeof(VideoControl),
            new PropertyMetadata(ConnectionUrlPropertyChanged));

        /// <summary>
        /// Has no change callback in this code and is never read here.
        /// </summary>
        private static readonly DependencyProperty StretchDirectionProperty =
            DependencyProperty.Register(
                "StretchDirection",
                typeof(StretchDirection),
                typeof(VideoControl),
                new PropertyMetadata(StretchDirection.Both));

        /// <summary>
        /// Two-way in effect: outside writes seek the element while connected, and UpdatePosition
        /// writes the element's own position back here.
        /// </summary>
        private static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position",
            typeof(TimeSpan),
            typeof(VideoControl),
            new PropertyMetadata(PositionPropertyChanged));

        /// <summary>
        /// When null, the position timer is never started, so Position only refreshes on Pause and
        /// Stop.
        /// </summary>
        private static readonly DependencyProperty PositionUpdateIntervalProperty =
            DependencyProperty.Register(
                "PositionUpdateInterval",
                typeof(TimeSpan?),
                typeof(VideoControl));

        /// <summary>
        /// Set by a graph StreamError event and cleared at the start of each OpenVideo.
        /// </summary>
        private static readonly DependencyProperty IsStreamErrorProperty = DependencyProperty.Register(
            "IsStreamError",
            typeof(bool),
            typeof(VideoControl),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Changing it re-checks SetDisconnectedState, so turning it off while ConnectionUrl is
        /// null latches the control as disconnected.
        /// </summary>
        private static readonly DependencyProperty ReuseControlProperty = DependencyProperty.Register(
            "ReuseControl",
            typeof(bool),
            typeof(VideoControl),
            new PropertyMetadata(ReuseControlPropertyChanged));

        /// <summary>
        /// Pushed to the element at once only while Playing. Otherwise the stored value is applied
        /// at the next Play command or when an open completes.
        /// </summary>
        private static readonly DependencyProperty SpeedRatioProperty = DependencyProperty.Register(
            "SpeedRatio",
            typeof(double),
            typeof(VideoControl),
            new PropertyMetadata(SpeedRatioPropertyChanged));

        /// <summary>
        /// The default of -1 means the element is left untouched until another value is set,
        /// because the callback only runs on a change.
        /// </summary>
        private static readonly DependencyProperty VolumeProperty = DependencyProperty.Register(
            "Volume",
            typeof(int),
            typeof(VideoControl),
            new PropertyMetadata(-1, VolumePropertyChanged));

        private static readonly DependencyProperty QualityModeProperty = DependencyProperty.Register(
            "QualityMode",
            typeof(H264QualityMode),
            typeof(VideoControl),
            new PropertyMetadata(QualityModeChanged));

        private static readonly DependencyProperty UseHardwareDecodingProperty =
            DependencyProperty.Register(
                "UseHardwareDecoding",
                typeof(bool),
                typeof(VideoControl),
                new PropertyMetadata(UseHardwareDecodingPropertyChanged));

        private static readonly DependencyProperty AdapterIdProperty = DependencyProperty.Register(
            "AdapterId",
            typeof(uint),
            typeof(VideoControl),
            new PropertyMetadata(AdapterIdPropertyChanged));

        /// <summary>
        /// Copied from the element each time an open completes.
        /// </summary>
        private static readonly DependencyProperty HasAudioProperty = DependencyProperty.Register(
            "HasAudio",
            typeof(bool),
            typeof(VideoControl));

        /// <summary>
        /// Stays (0,0) until the element raises its first SizeChanged while the control is loaded.
        /// </summary>
        private static readonly DependencyProperty ResolutionProperty = DependencyProperty.Register(
            "Resolution",
            typeof(Size),
            typeof(VideoControl),
            new PropertyMetadata(new Size(0.0, 0.0)));

        /// <summary>
        /// Works as a pulse: setting it to true raises a change to true and then a change back to
        /// false.
        /// </summary>
        private static readonly DependencyProperty IsVideoStreamOpenedProperty =
            DependencyProperty.Register(
                "IsVideoStreamOpened",
                typeof(bool),
                typeof(VideoControl));

        /// <summary>
        /// Instance logger. Some paths log through the static Log class instead.
        /// </summary>
        private readonly ILog log = Log.Create();

        /// <summary>
        /// Created in the constructor. Its Tick handler is attached only while the control is
        /// loaded, and it runs only when PositionUpdateInterval has a value.
        /// </summary>
        private readonly DispatcherTimer positionUpdateTimer;

        /// <summary>
        /// Maps open exceptions to an ActualState error value. It is resolved once per instance at
        /// construction.
        /// </summary>
        private readonly IVideoExceptionHandler videoExceptionHandler;

        /// <summary>
        /// True only from a successful EndOpen until CloseVideo or a new non-null URL. It gates
        /// commands, seeks and the start of the position timer.
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// True only while UpdatePosition writes Position, so the resulting callback does not seek
        /// the element.
        /// </summary>
        private bool ignorePositionUpdates;
        
        /// <summary>
        /// Latched true by SetDisconnectedState. Nothing in this code sets it back to false.
        /// </summary>
        private bool isDisconnected;

        public VideoControl()
        {
            // Must run first because it creates videoElement, which the next lines configure.
            InitializeComponent();

            this.videoElement.DewarpOutputHeight = VideoControl.DewarpOutputHeight;

            // The static flags are read here, so a rendering or audio-hardware failure in an
            // earlier instance also affects every instance created afterwards.
            this.videoElement.ForceSoftwareRendering = VideoControl.ForceSoftwareRendering;

            this.videoElement.RenderAudio = !VideoControl.ForceNoAudioHardware;

            this.positionUpdateTimer = new DispatcherTimer();

            // The service must be registered before any VideoControl is constructed.
            this.videoExceptionHandler = ServiceResolver.Resolve<IVideoExceptionHandler>();
        }

        /// <summary>
        /// Shared by all instances. HandleErrorState sets it to true after a rendering error, but
        /// only the constructor and that handler push it to an element.
        /// </summary>
        public static bool ForceSoftwareRendering { get; set; }

        /// <summary>
        /// Set by HandleErrorState after a NoAudioHardware error. New instances then start with
        /// RenderAudio off.
        /// </summary>
        public static bool ForceNoAudioHardware { get; set; }

        public bool UseHardwareDecoding
        {
            get => (bool)this.GetValue(VideoControl.UseHardwareDecodingProperty);

            set => this.SetValue(VideoControl.UseHardwareDecodingProperty, value);
        }

        public uint AdapterId
        {
            get => (uint)this.GetValue(VideoControl.AdapterIdProperty);

            set => this.SetValue(VideoControl.AdapterIdProperty, value);
        }

        /// <summary>
        /// Not a dependency property: the value is read from and sent to the element directly, so
        /// it cannot be bound.
        /// </summary>
        public RenderHardwareStrategy RenderHardwareStrategy
        {
            get => this.videoElement.SelectedRenderHardwareStrategy;

            set => this.videoElement.SelectRenderHardwareStrategy(value);
        }

        public bool IsDewarpSupported
        {
            get => (bool)this.GetValue(VideoControl.IsDewarpSupportedProperty);

            set => this.SetValue(VideoControl.IsDewarpSupportedProperty, value);
        }

        public RequestedState RequestedState
        {
            get => (RequestedState)this.GetValue(VideoControl.RequestedStateProperty);

            set => this.SetValue(VideoControl.RequestedStateProperty, value);
        }

        public ActualState ActualState
        {
            get => (ActualState)this.GetValue(VideoControl.ActualStateProperty);

            set => this.SetValue(VideoControl.ActualStateProperty, value);
        }

        public bool IsStreamError
        {
            get => (bool)this.GetValue(VideoControl.IsStreamErrorProperty);

            set => this.SetValue(VideoControl.IsStreamErrorProperty, value);
        }

        public Uri ConnectionUrl
        {
            get => (Uri)this.GetValue(VideoControl.ConnectionUrlProperty);

            set => this.SetValue(VideoControl.ConnectionUrlProperty, value);
        }

        public StretchDirection StretchDirection
        {
            get => (StretchDirection)this.GetValue(VideoControl.StretchDirectionProperty);

            set => this.SetValue(VideoControl.StretchDirectionProperty, value);
        }

        public TimeSpan Position
        {
            get => (TimeSpan)this.GetValue(VideoControl.PositionProperty);

            set => this.SetValue(VideoControl.PositionProperty, value);
        }

        public TimeSpan? PositionUpdateInterval
        {
            get => (TimeSpan?)this.GetValue(VideoControl.PositionUpdateIntervalProperty);

            set => this.SetValue(VideoControl.PositionUpdateIntervalProperty, value);
        }

        public double SpeedRatio
        {
            get => (double)this.GetValue(VideoControl.SpeedRatioProperty);

            set => this.SetValue(VideoControl.SpeedRatioProperty, value);
        }

        public int Volume
        {
            get => (int)this.GetValue(VideoControl.VolumeProperty);

            set => this.SetValue(VideoControl.VolumeProperty, value);
        }

        public H264QualityMode QualityMode
        {
            get => (H264QualityMode)this.GetValue(VideoControl.QualityModeProperty);

            set => this.SetValue(VideoControl.QualityModeProperty, value);
        }

        public bool HasAudio
        {
            get => (bool)this.GetValue(VideoControl.HasAudioProperty);

            set => this.SetValue(VideoControl.HasAudioProperty, value);
        }

        public bool ReuseControl
        {
            get => (bool)this.GetValue(VideoControl.ReuseControlProperty);

            set => this.SetValue(VideoControl.ReuseControlProperty, value);
        }

        /// <summary>
        /// Read from the element each time it is requested, and not cached.
        /// </summary>
        public double NaturalHeight => this.videoElement.NaturalHeight;

        public double NaturalWidth => this.videoElement.NaturalWidth;

        public Size Resolution
        {
            get => (Size)this.GetValue(VideoControl.ResolutionProperty);

            set => this.SetValue(VideoControl.ResolutionProperty, value);
        }

        public bool IsVideoStreamOpened
        {
            get => (bool)this.GetValue(VideoControl.IsVideoStreamOpenedProperty);

            set
            {
                this.SetValue(VideoControl.IsVideoStreamOpenedProperty, value);
                // The nested set with false does not recurse again, so the stored value always
                // ends up false.
                if (value)
                {
                    // Auto reset once it has been read.
                    this.IsVideoStreamOpened = false;
                }
            }
        }

        /// <summary>
        /// Returns a delegate bound to this instance. Each call asks the element again, so callers
        /// get the transform that is current at the time of the call.
        /// </summary>
        public Func<IDewarpingTransform> GetDewarpingTransformFunc
        {
            get
            {
                return this.GetDewarpingTransform;
            }
        }

        /// <summary>
        /// The element returns a raw COM pointer. Zero yields null plus a warning. Otherwise the
        /// pointer is wrapped as a managed object, and the "as" cast yields null if that object
        /// does not implement IDewarpingTransform.
        /// </summary>
        private IDewarpingTransform GetDewarpingTransform()
        {
            var transformComPtr = this.videoElement.GetDewarpingTransform();

            if (transformComPtr == IntPtr.Zero)
            {
                Log.Warn("AVE was not able provide dewarping transform.");
                return null;
            }

            return System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(transformComPtr) as IDewarpingTransform;
        }

        /// <summary>
        /// Sets both volume and mute: 0 gives Volume 0 with IsMuted true, and 40 gives Volume 40
        /// with IsMuted false.
        /// </summary>
        private static void VolumePropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var videoControl = (VideoControl)d;

            var volume = (int)e.NewValue;

            videoControl.videoElement.Volume = volume;

            videoControl.videoElement.IsMuted = volume == 0;
        }

        private static void IsDewarpSupportedPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var isSupported = (bool)e.NewValue;

            ((VideoControl)d).videoElement.UseDewarpingTransform = isSupported;

            Log.Info("Is dewarp supported changed to: {0}", isSupported);
        }

        private static void QualityModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).videoElement.TelvonexH264QualityMode = (H264QualityMode)e.NewValue;
        }

        /// <summary>
        /// A change made while paused, stopped or connecting is only stored. ChangeVideoState or
        /// VideoOpened apply it later, before playing.
        /// </summary>
        private static void SpeedRatioPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var videoControl = (VideoControl)d;

            var newSpeedRatio = (double)e.NewValue;

            if (videoControl.ActualState == ActualState.Playing)
            {
                videoControl.log.Debug("Speed ratio changed to {0}", newSpeedRatio);

                videoControl.videoElement.SpeedRatio = newSpeedRatio;
            }
        }

        private static void AdapterIdPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var videoControl = (VideoControl)d;

            var adapterId = (uint)e.NewValue;

            videoControl.videoElement.AdapterId = adapterId;
        }

        private static void UseHardwareDecodingPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var videoControl = (VideoControl)d;

            var useHardwareDecoding = (bool)e.NewValue;

            videoControl.videoElement.UseHardwareDecoding = useHardwareDecoding;
        }

        private static void RequestedStatePropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var videoControl = (VideoControl)d;

            videoControl.ChangeVideoState();
        }

        /// <summary>
        /// Logs the old and new values, then hands the new URL, which may be null, to
        /// ConnectionUrlChanged.
        /// </summary>
        private static void ConnectionUrlPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            Log.Debug("ConnectionURL changed from {0} to {1}", e.OldValue, e.NewValue);

            var videoControl = (VideoControl)d;

            var url = (Uri)e.NewValue;

            videoControl.ConnectionUrlChanged(url);
        }

        /// <summary>
        /// The new value itself is not used. It only triggers a re-check of the disconnect
        /// condition.
        /// </summary>
        private static void ReuseControlPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var videoControl = (VideoControl)d;

            videoControl.SetDisconnectedState();
        }

        /// <summary>
        /// Both conditions are needed: with ReuseControl true, a null URL closes the video but
        /// never latches isDisconnected.
        /// </summary>
        private void SetDisconnectedState()
        {
            if (!this.ReuseControl && this.ConnectionUrl == null)
            {
                Log.Info("Disconnecting");
                this.isDisconnected = true;
            }
        }

        private void ConnectionUrlChanged(Uri newConnectionUrl)
        {
            if (newConnectionUrl != null)
            {
                // Cleared first so that commands and seeks made during the new open are deferred
                // to VideoOpened rather than sent to the old stream.
                this.isConnected = false;
                
                // When the control is not ready, IsControlReady reports NotReady and nothing is
                // opened.
                if (this.IsControlReady())
                {
                    this.OpenVideo(newConnectionUrl);
                }
            }
            else
            {
                this.CloseVideo();

                this.SetDisconnectedState();

                if (this.isDisconnected)
                {
                    // Once the control is disconnected, it drops its data context, so bindings
                    // that resolve through it stop supplying values.
                    this.DataContext = null;
                    
                    Log.Info("Disconnected");
                }
            }
        }

        private static void PositionPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).SetVideoElementPosition();
        }

        /// <summary>
        /// Acts only when connected and a command is pending. Commands that arrive while connecting
        /// stay in RequestedState for VideoOpened to pick up.
        /// </summary>
        private void ChangeVideoState()
        {
            if (this.isConnected && this.RequestedState != RequestedState.NoChange)
            {
                switch (this.RequestedState)
                {
                    case RequestedState.Play:
                        this.log.Info("Play");
                        // The stored speed is applied before Play, because speed changes made
                        // while paused were not forwarded.
                        this.videoElement.SpeedRatio = this.SpeedRatio;
                        this.videoElement.Play();
                        break;

                    case RequestedState.Pause:
                        this.log.Info("Pause");
                        this.videoElement.Pause();
                        // The timer is stopped before the final snapshot, so no later tick
                        // overwrites the paused position.
                        this.positionUpdateTimer.IsEnabled = false;
                        this.UpdatePosition();
                        break;

                    case RequestedState.Stop:
                        this.log.Info("Stop");
                        this.videoElement.Stop();
                        this.positionUpdateTimer.IsEnabled = false;
                        this.UpdatePosition();
                        break;

                    default:
                        // Only reachable with a value other than Play, Pause, Stop or NoChange.
                        Asserter.Fail($"Unknown state: {this.RequestedState}");
                        break;
                }

                // This triggers the callback again, which returns at once because the value is now
                // NoChange.
                this.RequestedState = RequestedState.NoChange;
            }
        }

        /// <summary>
        /// Requires the control to be loaded and attached to a presentation source. Either failure
        /// reports NotReady for the current URL, so HandleErrorState does not treat it as stale.
        /// </summary>
        private bool IsControlReady()
        {
            if (!this.IsLoaded)
            {
                this.log.Info("Cannot open video since the control isn't loaded");
                this.HandleErrorState(ActualState.NotReady, this.ConnectionUrl);
                return false;
            }

            if (PresentationSource.FromVisual(this) == null)
            {
                this.log.Info("Cannot open video since AVE isn't ready");
                this.HandleErrorState(ActualState.NotReady, this.ConnectionUrl);
                return false;
            }

            return true;
        }

        private void OpenVideo(Uri requestedUrl)
        {
            // Uses the absolute form of the URI for the element and the log, while the Uri object
            // itself is kept for the stale-request check.
            var url = requestedUrl.AbsoluteUri;
            this.log.Info("Open video. Url: {0}", url);

            this.ActualState = ActualState.Connecting;

            this.IsStreamError = false;

            try
            {
                // The requested Uri is passed as the async state, so VideoOpened and
                // HandleErrorState can tell whether a newer URL has replaced it.
                this.videoElement.BeginOpen(url, this.VideoOpened, requestedUrl);
            }
            catch (TelvonexVideoException e)
            {
                // Exceptions thrown synchronously by BeginOpen are handled the same way as those
                // thrown from EndOpen.
                var errorState = this.videoExceptionHandler.GetErrorStateForException(e);
                this.HandleErrorState(errorState, requestedUrl);
            }
            catch (InvalidOperationException e)
            {
                var errorState = this.videoExceptionHandler.GetErrorStateForException(e);
                this.HandleErrorState(errorState, requestedUrl);
            }
        }

        /// <summary>
        /// Completion of BeginOpen. After a successful EndOpen it applies any command that was set
        /// while connecting. Only Pause and Play act; Stop or NoChange fall through and are just
        /// cleared.
        /// </summary>
        private void VideoOpened(IAsyncResult ar)
        {
            var requestedUrl = (Uri)ar.AsyncState;

            try
            {
                this.videoElement.EndOpen(ar);
            }
            catch (TelvonexVideoException e)
            {
                var errorState = this.videoExceptionHandler.GetErrorStateForException(e);
                this.HandleErrorState(errorState, requestedUrl);
                return;
            }
            catch (InvalidOperationException e)
            {
                var errorState = this.videoExceptionHandler.GetErrorStateForException(e);
                this.HandleErrorState(errorState, requestedUrl);
                return;
            }

            this.log.Debug("Video opened. RequestedState: {0}", this.RequestedState);

            switch (this.RequestedState)
            {
                case RequestedState.Pause:

                    // Seeks only when the positions differ. For example, with Position at 1:30 and
                    // the element at 0:00, the element is moved to 1:30 before pausing.
                    if (this.videoElement.Position != this.Position)
                    {
                        this.log.Debug(
                            "Changing pause position from {0} to {1}",
                            this.videoElement.Position,
                            this.Position);
                        this.SetPosition();
                    }

                    this.videoElement.SpeedRatio = this.SpeedRatio;
                    // A posterframe pause is used here, whereas a Pause command on an already
                    // connected stream calls plain Pause.
                    this.videoElement.PosterFramePause();
                    break;

                case RequestedState.Play:

                    if (this.videoElement.Position != this.Position)
                    {
                        this.log.Debug(
                            "Changing play position from {0} to {1}",
                            this.videoElement.Position,
                            this.Position);
                        this.SetPosition();
                    }

                    this.videoElement.SpeedRatio = this.SpeedRatio;
                    this.videoElement.Play();
                    break;
            }

            // Cleared before isConnected becomes true, so the callback triggered by this reset
            // cannot run the command a second time.
            this.RequestedState = RequestedState.NoChange;

            this.isConnected = true;

            // Read only once the open has succeeded, because it reflects the stream just opened.
            this.HasAudio = this.videoElement.HasAudio;

            this.IsVideoStreamOpened = true;
        }

        private void SetPosition()
        {
            this.videoElement.Position = this.Position;
        }

        /// <summary>
        /// Uri equality compares values. If the URL has changed since the request (for example A is
        /// replaced by B and then A fails), the failure is ignored and the state becomes None.
        /// </summary>
        private void HandleErrorState(ActualState errorState, Uri requestedUrl)
        {
            if (requestedUrl != this.ConnectionUrl)
            {
                this.log.Info("Ignoring connection failure since a new connection has been requested.");
                this.ActualState = ActualState.None;
                return;
            }

            this.log.Info("Could not open video.");

            switch (errorState)
            {
                // Switches this element and, through the static flag, all later instances to
                // software rendering. Whether to retry is left to the caller.
                case ActualState.RenderingError:
                    this.log.Info("Forcing software rendering");
                    VideoControl.ForceSoftwareRendering = true;
                    this.videoElement.ForceSoftwareRendering = true;
                    break;

                case ActualState.NoAudioHardware:
                    VideoControl.ForceNoAudioHardware = true;
                    this.videoElement.RenderAudio = false;
                    break;
            }

            // The command is also cleared, so a Play or Pause queued during the failed open does
            // not run on a later connection.
            this.ActualState = errorState;
            this.RequestedState = RequestedState.NoChange;
        }

        /// <summary>
        /// An InvalidOperationException from Close is only logged. The timer is stopped and
        /// isConnected cleared in every case.
        /// </summary>
        private void CloseVideo()
        {
            this.log.Info("Close video");

            try
            {
                this.videoElement.Close();
            }
            catch (InvalidOperationException e)
            {
                Log.Error("Error closing video {0}", e);
            }

            this.positionUpdateTimer.IsEnabled = false;
            this.isConnected = false;
        }

        /// <summary>
        /// Skipped while connecting, because VideoOpened seeks to Position anyway once the open
        /// completes.
        /// </summary>
        private void SetVideoElementPosition()
        {
            if (!this.ignorePositionUpdates && this.isConnected)
            {
                this.SetPosition();
            }
        }

        /// <summary>
        /// The Position callback runs synchronously inside the setter, so the flag is already
        /// cleared again by the time control returns here.
        /// </summary>
        private void UpdatePosition()
        {
            this.ignorePositionUpdates = true;
            this.Position = this.videoElement.Position;
            this.ignorePositionUpdates = false;
        }

        /// <summary>
        /// Every graph error is logged. Only StreamError raises IsStreamError.
        /// </summary>
        private void VideoElementGraphError(object sender, GraphErrorArgs args)
        {
            this.log.Info("GraphError - ErrorCode: {0}, EventCode: {1}", args.ErrorCode, args.EventCode);

            if (args.EventCode == GraphEventCode.StreamError)
            {
                this.IsStreamError = true;
            }
        }

        private void VideoElementStateChanged(object sender, GraphStateChangedEventArgs args)
        {
            this.log.Info(
                "StateChanged - State: {0}, IsConnected: {1}",
                args.State.ToString(),
                this.isConnected);

            // Every element state change overwrites ActualState, including error values that
            // HandleErrorState set earlier.
            this.ActualState = args.State.ToActualState();

            // The timer starts only for a connected stream that has reached Playing. Pause, Stop,
            // MediaEnded and CloseVideo stop it.
            if (this.isConnected && this.ActualState == ActualState.Playing)
            {
                // Start Position updating
                if (this.PositionUpdateInterval.HasValue)
                {
                    this.positionUpdateTimer.Interval = this.PositionUpdateInterval.Value;
                    this.positionUpdateTimer.IsEnabled = true;
                }
            }
        }

        private void VideoElementMediaEnded(object sender, EventArgs e)
        {
            this.log.Info("MediaEnded");

            // Stops the position timer, but leaves Position at its last sampled value.
            this.ActualState = ActualState.MediaEnded;

            this.positionUpdateTimer.IsEnabled = false;
        }

        private void VideoElementBufferingChanged(object sender, BufferingChangedEventArgs args)
        {
            this.log.Debug("Buffering Changed to {0}", args.IsBuffering);
        }

        /// <summary>
        /// Handlers are attached on Loaded and removed on Unloaded, so an unloaded control receives
        /// neither ticks nor size updates, and reloading attaches them again.
        /// </summary>
        private void VideoControlLoaded(object sender, RoutedEventArgs e)
        {
            this.positionUpdateTimer.Tick += this.PositionTimerTick;
            this.videoElement.SizeChanged += this.UpdateResolution;
        }

        private void VideoControlUnloaded(object sender, RoutedEventArgs e)
        {
            this.positionUpdateTimer.Tick -= this.PositionTimerTick;
            this.videoElement.SizeChanged -= this.UpdateResolution;
        }

        /// <summary>
        /// Reads the element's natural size rather than the rendered size carried by the event
        /// arguments.
        /// </summary>
        private void UpdateResolution(object sender, SizeChangedEventArgs e)
        {
            this.Resolution = new Size(this.NaturalWidth, this.NaturalHeight);
        }

        /// <summary>
        /// Each tick copies the element position into Position without causing a seek.
        /// </summary>
        private void PositionTimerTick(object sender, EventArgs e)
        {
            this.UpdatePosition();
        }
    }
}
