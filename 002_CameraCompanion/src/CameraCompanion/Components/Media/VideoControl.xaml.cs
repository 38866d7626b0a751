/*
 * Wraps a video element in a WPF control whose dependency properties callers bind to, forwarding
 * each change to the element. Setting ConnectionUrl starts an asynchronous open when the control
 * is loaded and has a presentation source. VideoOpened finishes the open, applies any pending
 * requested state and marks the control connected, which later RequestedState changes need before
 * they act. Each handled request is consumed by resetting RequestedState to NoChange. Open
 * failures become an ActualState through the exception handler, and rendering or audio hardware
 * failures set static flags that later instances read in their constructor. While playing, a
 * dispatcher timer copies the element's position into Position, guarded so the copy is not sent
 * back to the element as a seek.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LantaRia;
using ValleRa;
using CameraCompanion.Components.ExceptionHandling;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Timer = System.Windows.Threading.DispatcherTimer;

namespace CameraCompanion.Components.Media
{
    public partial class VideoControl
    {
        /// <summary>
        /// Passed to the element in the constructor, so every instance uses the same dewarp output
        /// height.
        /// </summary>
        private const int DewarpOutputHeight = 768;

        /// <summary>
        /// Works as a command: a value other than NoChange is acted on by ChangeVideoState, or by
        /// VideoOpened if no open has finished yet. Both reset it to NoChange afterwards, so
        /// setting the same command again still raises a change.
        /// </summary>
        private static readonly DependencyProperty RequestedStateProperty = DependencyProperty.Register(
            "RequestedState", 
            typeof (RequestedState), 
            typeof (VideoControl),
            new PropertyMetadata(RequestedStatePropertyChanged));

        /// <summary>
        /// The callback runs only on a change, so with the default false the element's dewarping
        /// flag is first touched when this becomes true.
        /// </summary>
        private static readonly DependencyProperty IsDewarpSupportedProperty = DependencyProperty.Register(
            "IsDewarpSupported", typeof(bool), typeof(VideoControl), new PropertyMetadata(IsDewarpSupportedPropertyChanged));

        /// <summary>
        /// Has no callback; the control writes it from element state events, open errors and media
        /// end so that bindings can observe playback.
        /// </summary>
        private static readonly DependencyProperty ActualStateProperty = DependencyProperty.Register(
            "ActualState",
            typeof (ActualState),
            typeof (VideoControl));

        /// <summary>
        /// Drives opening and closing: a non-null value starts an open, and null closes the video
        /// and may clear the DataContext.
        /// </summary>
        private static readonly DependencyProperty ConnectionUrlProperty = DependencyProperty.Register(
            "ConnectionUrl", 
            typeof (Uri), 
            typeof (VideoControl),
            new PropertyMetadata(ConnectionUrlPropertyChanged));

        private static readonly DependencyProperty StretchDirectionProperty = DependencyProperty.Register(
            "StretchDirection", 
            typeof(StretchDirection), 
            typeof(VideoControl), 
            new PropertyMetadata(StretchDirection.Both));

        /// <summary>
        /// Two-way in effect: outside writes seek the element once connected, while UpdatePosition
        /// writes the element's position back with seeking suppressed.
        /// </summary>
        private static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", 
            typeof (TimeSpan), 
            typeof (VideoControl),
            new PropertyMetadata(PositionPropertyChanged));

        /// <summary>
        /// While null the position timer is never enabled; the value is read each time the element
        /// reports Playing, so a change takes effect on the next Playing event.
        /// </summary>
        private static readonly DependencyProperty PositionUpdateIntervalProperty = DependencyProperty.Register(
            "PositionUpdateInterval", typeof(TimeSpan?), typeof(VideoControl));

        /// <summary>
        /// Cleared at the start of each open and set by a StreamError graph event.
        /// </summary>
        private static readonly DependencyProperty IsStreamErrorProperty =
            DependencyProperty.Register(
                "IsStreamError",
                typeof (bool),
                typeof (VideoControl),
                new UIPropertyMetadata(false));

        private static readonly DependencyProperty ReuseControlProperty = DependencyProperty.Register(
            "ReuseControl",
            typeof (bool),
            typeof (VideoControl),
            new PropertyMetadata(ReuseControlPropertyChanged));

        /// <summary>
        /// Applied at once only while Playing; otherwise it is kept and pushed to the element on
        /// the next Play request or when an open completes.
        /// </summary>
        private static readonly DependencyProperty SpeedRatioProperty = DependencyProperty.Register(
            "SpeedRatio", typeof(double), typeof(VideoControl), new PropertyMetadata(SpeedRatioPropertyChanged));

        /// <summary>
        /// Metadata defaults do not run the callback, so -1 is never forwarded at construction; an
        /// explicit 0 also mutes.
        /// </summary>
        private static readonly DependencyProperty VolumeProperty = DependencyProperty.Register(
            "Volume", typeof(int), typeof(VideoControl), new PropertyMetadata(-1, VolumePropertyChanged));

        private static readonly DependencyProperty QualityModeProperty = DependencyProperty.Register(
            "QualityMode", typeof (H264QualityMode), typeof (VideoControl), new PropertyMetadata(QualityModeChanged));

        private static readonly DependencyProperty UseHardwareDecodingProperty = DependencyProperty.Register(
            "UseHardwareDecoding", typeof (bool), typeof (VideoControl), new PropertyMetadata(UseHardwareDecodingPropertyChanged));

        private static readonly DependencyProperty AdapterIdProperty = DependencyProperty.Register(
            "AdapterId", typeof (uint), typeof (VideoControl), new PropertyMetadata(AdapterIdPropertyChanged));

        private static readonly DependencyProperty HasAudioProperty =
            DependencyProperty.Register(
                "HasAudio",
                typeof (bool),
                typeof (VideoControl));

        /// <summary>
        /// Refreshed from the element's natural size on each SizeChanged event while the control is
        /// loaded.
        /// </summary>
        private static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register(
                "Resolution",
                typeof(Size),
                typeof(VideoControl),
                new PropertyMetadata(new Size(0, 0)));

        private static readonly DependencyProperty IsVideoStreamOpenedProperty =
            DependencyProperty.Register(
                "IsVideoStreamOpened",
                typeof (bool),
                typeof (VideoControl));

        private readonly ILog log = Log.Create();
        /// <summary>
        /// Its Tick handler is attached on Loaded and removed on Unloaded, so it updates Position
        /// only while the control is loaded and the timer is enabled.
        /// </summary>
        private readonly Timer positionUpdateTimer;
        private readonly IVideoExceptionHandler videoExceptionHandler;
        /// <summary>
        /// True only after EndOpen succeeds; cleared when a new URL arrives or the video closes.
        /// ChangeVideoState and outside seeks do nothing while it is false.
        /// </summary>
        private bool isConnected;
        /// <summary>
        /// Raised only around the write in UpdatePosition, so the Position callback does not seek
        /// the element to the value just read from it.
        /// </summary>
        private bool ignorePositionUpdates;
        /// <summary>
        /// Set by SetDisconnectedState; when true after a close, the DataContext is cleared.
        /// </summary>
        private bool isDisconnected;

        /// <summary>
        /// Shared by all instances and read only in the constructor, so a change reaches controls
        /// created later; HandleErrorState also applies it to the failing instance.
        /// </summary>
        public static bool ForceSoftwareRendering { get; set; }
        public static bool ForceNoAudioHardware { get; set; }

        public VideoControl()
        {
            // Must come first, because videoElement is created by the XAML this call loads.
            InitializeComponent();

            videoElement.DewarpOutputHeight = DewarpOutputHeight;
            videoElement.ForceSoftwareRendering = ForceSoftwareRendering;
            videoElement.RenderAudio = !ForceNoAudioHardware;

            positionUpdateTimer = new Timer();

            // Maps video and invalid-operation exceptions from opening to an ActualState for
            // HandleErrorState.
            videoExceptionHandler = new VideoExceptionHandler(new FailFastService());
        }

        public bool UseHardwareDecoding
        {
            get
            {
                return (bool) GetValue(UseHardwareDecodingProperty);
            }
            set
            {
                SetValue(UseHardwareDecodingProperty, value);
            }
        }

        public uint AdapterId
        {
            get
            {
                return (uint) GetValue(AdapterIdProperty);
            }
            set
            {
                SetValue(AdapterIdProperty, value);
            }
        }

        /// <summary>
        /// Not a dependency property: reads and writes go straight to the element, so it raises no
        /// change notifications.
        /// </summary>
        public RenderHardwareStrategy RenderHardwareStrategy
        {
            get
            {
                return videoElement.SelectedRenderHardwareStrategy;
            }
            set
            {
                videoElement.SelectRenderHardwareStrategy(value);
            }
        }
        
        public bool IsDewarpSupported
        {
            get
            {
                return (bool) GetValue(IsDewarpSupportedProperty);
            }
            set
            {
                SetValue(IsDewarpSupportedProperty, value);
            }
        }

        public RequestedState RequestedState
        {
            get
            {
                return (RequestedState) GetValue(RequestedStateProperty);
            }
            set
            {
                SetValue(RequestedStateProperty, value);
            }
        }

        public ActualState ActualState
        {
            get
            {
                return (ActualState) GetValue(ActualStateProperty);
            }
            set
            {
                SetValue(ActualStateProperty, value);
            }
        }

        public bool IsStreamError
        {
            get
            {
                return (bool) GetValue(IsStreamErrorProperty);
            }
            set
            {
                SetValue(IsStreamErrorProperty, value);
            }
        }

        public Uri ConnectionUrl
        {
            get
            {
                return (Uri) GetValue(ConnectionUrlProperty);
            }
            set
            {
                SetValue(ConnectionUrlProperty, value);
            }
        }

        public StretchDirection StretchDirection
        {
            get
            {
                return (StretchDirection) GetValue(StretchDirectionProperty);
            }
            set
            {
                SetValue(StretchDirectionProperty, value);
            }
        }

        public TimeSpan Position
        {
            get
            {
                return (TimeSpan) GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }

        public TimeSpan? PositionUpdateInterval
        {
            get
            {
                return (TimeSpan?)GetValue(PositionUpdateIntervalProperty);
            }
            set
            {
                SetValue(PositionUpdateIntervalProperty, value);
            }
        }

        public double SpeedRatio
        {
            get
            {
                return (double)GetValue(SpeedRatioProperty);
            }
            set
            {
                SetValue(SpeedRatioProperty, value);
            }
        }

        public int Volume
        {
            get
            {
                return (int) GetValue(VolumeProperty);
            }
            set
            {
                SetValue(VolumeProperty, value);
            }
        }

        public H264QualityMode QualityMode
        {
            get
            {
                return (H264QualityMode) GetValue(QualityModeProperty);
            }
            set
            {
                SetValue(QualityModeProperty, value);
            }
        }

        public bool HasAudio
        {
            get
            {
                return (bool) GetValue(HasAudioProperty);
            }
            set
            {
                SetValue(HasAudioProperty, value);
            }
        }

        public bool ReuseControl
        {
            get
            {
                return (bool)GetValue(ReuseControlProperty);
            }
            set
            {
                SetValue(ReuseControlProperty, value);
            }
        }

        /// <summary>
        /// Read from the element each time; no change notification, so UpdateResolution republishes
        /// the size through Resolution.
        /// </summary>
        public double NaturalHeight
        {
            get { return videoElement.NaturalHeight; }
        }

        public double NaturalWidth
        {
            get { return videoElement.NaturalWidth; }
        }

        public Size Resolution
        {
            get
            {
                return (Size)GetValue(ResolutionProperty);
            }
            set
            {
                SetValue(ResolutionProperty, value);
            }
        }

        /// <summary>
        /// Setting true raises a change to true and then at once back to false, so the stored value
        /// stays false and observers have to react to the transition itself.
        /// </summary>
        public bool IsVideoStreamOpened
        {
            get
            {
                return (bool) GetValue(IsVideoStreamOpenedProperty);
            }
            set
            {
                SetValue(IsVideoStreamOpenedProperty, value);

                if(value)
                {
                    // Unset this so that DependencyProperty value provider does not override constant property value for subsequent VideoControl loads,
                    // as there is always already a bound VideoControl upon opening new server session.
                    IsVideoStreamOpened = false;
                }
            }
        }

        /// <summary>
        /// Hands out a delegate rather than a value, so callers can ask for the transform later,
        /// after a stream with dewarping is open.
        /// </summary>
        public Func<IDewarpingTransform> GetDewarpingTransformFunc
        {
            get
            {
                return GetDewarpingTransform;
            }
        }

        /// <summary>
        /// Gets a COM pointer from the element. Zero gives null and a warning; otherwise the
        /// runtime wrapper is cast with "as", so an object without this interface also gives null.
        /// </summary>
        private IDewarpingTransform GetDewarpingTransform()
        {
            IntPtr ptr = videoElement.GetDewarpingTransform();
            if (ptr == IntPtr.Zero)
            {
                Log.Warn("AVE was not able provide dewarping transform.");
                return null;
            }

            return Marshal.GetObjectForIUnknown(ptr) as IDewarpingTransform;
        }

        /// <summary>
        /// Zero mutes and any other value unmutes, negatives included; for example, 50 sets Volume
        /// to 50 with IsMuted false, and 0 sets Volume to 0 with IsMuted true.
        /// </summary>
        private static void VolumePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VideoControl view = (VideoControl)d;
            var vol = (int)e.NewValue;
            view.videoElement.Volume = vol;
            view.videoElement.IsMuted = (vol == 0);
        }

        private static void IsDewarpSupportedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool useDewarping = (bool) e.NewValue;

            VideoControl view = (VideoControl)d;
            view.videoElement.UseDewarpingTransform = useDewarping;

            Log.Info("Is dewarp supported changed to: {0}", useDewarping);
        }

        private static void QualityModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).videoElement.TelvonexH264QualityMode = (H264QualityMode) e.NewValue;
        }

        private static void SpeedRatioPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VideoControl view = (VideoControl)d;
            double speedRatio = (double)e.NewValue;

            // A change made while paused or stopped is not lost: ChangeVideoState and VideoOpened
            // push SpeedRatio before playing.
            if(view.ActualState == ActualState.Playing)
            {
                view.log.Debug("Speed ratio changed to {0}", speedRatio);
                view.videoElement.SpeedRatio = speedRatio;
            }
        }

        private static void AdapterIdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).videoElement.AdapterId = (uint) e.NewValue;
        }

        private static void UseHardwareDecodingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl) d).videoElement.UseHardwareDecoding = (bool) e.NewValue;
        }

        private static void RequestedStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).ChangeVideoState();
        }

        private static void ConnectionUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Log.Debug("ConnectionURL changed from {0} to {1}", e.OldValue, e.NewValue);
            ((VideoControl)d).ConnectionUrlChanged((Uri)e.NewValue);
        }

        /// <summary>
        /// Only re-evaluates whether the control counts as disconnected; it does not close or open
        /// anything.
        /// </summary>
        private static void ReuseControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl)d).SetDisconnectedState();
        }

        /// <summary>
        /// Both conditions must hold: with ReuseControl true, a null URL leaves isDisconnected as
        /// it was and the DataContext is kept.
        /// </summary>
        private void SetDisconnectedState()
        {
            if (!ReuseControl && ConnectionUrl == null)
            {
                Log.Info("Disconnecting");
                isDisconnected = true;
            }
        }

        /// <summary>
        /// A new URL clears isConnected before opening, so requests made during the open wait for
        /// VideoOpened instead of acting on the old stream. If the control is not ready,
        /// ActualState becomes NotReady and no open starts here.
        /// </summary>
        private void ConnectionUrlChanged(Uri newConnectionUrl)
        {
            if(newConnectionUrl != null)
            {
                isConnected = false;
                if(IsControlReady())
                {
                    OpenVideo();
                }
            }
            else
            {
                // Closing before the disconnect check makes sure the element is shut down even
                // when the DataContext is kept for reuse.
                CloseVideo();
                SetDisconnectedState();
                if (isDisconnected)
                {
                    // Clearing the DataContext detaches the control's inherited bindings once it
                    // is no longer meant to be reused.
                    DataContext = null;
                    Log.Info("Disconnected");
                }
            }
        }

        private static void PositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VideoControl) d).SetVideoElementPosition();
        }

        private void ChangeVideoState()
        {
            // Before a connection the request is left in place rather than cleared, so VideoOpened
            // can apply it when the open completes.
            if(!isConnected || RequestedState == RequestedState.NoChange)
            {
                return;
            }

            switch(RequestedState)
            {
                case RequestedState.Play:
                    log.Info("Play");
                    // SpeedRatio is applied just before Play because changes made while not
                    // playing were only stored.
                    videoElement.SpeedRatio = SpeedRatio;
                    videoElement.Play();
                    break;

                case RequestedState.Pause:
                    log.Info("Pause");
                    videoElement.Pause();

                    // Pause and Stop turn the timer off and take one last snapshot, so Position
                    // matches where playback stopped.
                    positionUpdateTimer.IsEnabled = false;
                    UpdatePosition();
                    break;
                case RequestedState.Stop:
                    log.Info("Stop");
                    videoElement.Stop();

                    positionUpdateTimer.IsEnabled = false;
                    UpdatePosition();
                    break;
                default:
                    Asserter.Fail("Unknown state: " + RequestedState);
                    break;
            }

            // This reset runs the change callback again, which returns at once because of
            // NoChange.
            RequestedState = RequestedState.NoChange;
        }

        /// <summary>
        /// Needs both a loaded control and a presentation source. Either failure reports NotReady
        /// with the current ConnectionUrl, so HandleErrorState does not treat it as stale.
        /// </summary>
        private bool IsControlReady()
        {
            if(!IsLoaded)
            {
                log.Info("Cannot open video since the control isn't loaded");
                HandleErrorState(ActualState.NotReady, ConnectionUrl);
                return false;
            }

            if(PresentationSource.FromVisual(this) == null)
            {
                log.Info("Cannot open video since AVE isn't ready");
                HandleErrorState(ActualState.NotReady, ConnectionUrl);
                return false;
            }

            return true;
        }

        private void OpenVideo()
        {
            log.Info("Open video");
            ActualState = ActualState.Connecting;
            IsStreamError = false;

            // The requested URI is passed as the async state, so VideoOpened and HandleErrorState
            // can tell whether ConnectionUrl changed while this open was running.
            Uri requestUri = ConnectionUrl;
            string url = requestUri.AbsoluteUri;

            try
            {
                videoElement.BeginOpen(url, VideoOpened, requestUri);
            }
            catch(TelvonexVideoException e)
            {
                ActualState errorState = videoExceptionHandler.GetErrorStateForException(e);
                HandleErrorState(errorState, requestUri);
            }
            catch(InvalidOperationException e)
            {
                ActualState errorState = videoExceptionHandler.GetErrorStateForException(e);
                HandleErrorState(errorState, requestUri);
            }
        }

        /// <summary>
        /// Completion callback for BeginOpen. On failure it reports an error for the URI this open
        /// was started with and leaves isConnected false.
        /// </summary>
        private void VideoOpened(IAsyncResult ar)
        {
            var requestUri = (Uri) ar.AsyncState;

            try
            {
                videoElement.EndOpen(ar);
            }
            catch(TelvonexVideoException e)
            {
                ActualState errorState = videoExceptionHandler.GetErrorStateForException(e);
                HandleErrorState(errorState, requestUri);

                return;
            }
            catch(InvalidOperationException e)
            {
                ActualState errorState = videoExceptionHandler.GetErrorStateForException(e);
                HandleErrorState(errorState, requestUri);

                return;
            }

            log.Debug("Video opened. RequestedState: {0}", RequestedState);
            // Play and Pause seek first when the bound Position differs from the element's.
            // NoChange and Stop start nothing, but the control still becomes connected.
            switch(RequestedState)
            {
                case RequestedState.Play:
                    if(videoElement.Position != Position)
                    {
                        log.Debug("Changing play position from {0} to {1}", videoElement.Position, Position);
                        SetPosition();
                    }

                    videoElement.SpeedRatio = SpeedRatio;
                    videoElement.Play();
                    break;

                case RequestedState.Pause:
                    if(videoElement.Position != Position)
                    {
                        log.Debug("Changing pause position from {0} to {1}", videoElement.Position, Position);
                        SetPosition();
                    }

                    // This needs to be set before pause.
                    videoElement.SpeedRatio = SpeedRatio;
                    // Pauses on a poster frame so a picture shows instead of a blank surface.
                    videoElement.PosterFramePause();
                    break;
            }

            RequestedState = RequestedState.NoChange;
            // Set only after the pending request is handled, so requests made from now on go
            // through ChangeVideoState.
            isConnected = true;

            HasAudio = videoElement.HasAudio;
            // Signals the open to bindings through the true-then-false pulse in the property
            // setter.
            IsVideoStreamOpened = true;
        }

        private void SetPosition()
        {
            videoElement.Position = Position;
        }

        /// <summary>
        /// Applies an open failure, unless the URL it came from is no longer the current one.
        /// </summary>
        private void HandleErrorState(ActualState errorState, Uri requestedUrl)
        {
            // System.Uri equality compares values, so a new Uri object with the same address still
            // counts as current. A stale failure only sets ActualState to None.
            if(requestedUrl != ConnectionUrl)
            {
                log.Info("Ignoring connection failure since a new connection has been requested.");
                ActualState = ActualState.None;
                return;
            }

            log.Info("Could not open video.");
            // The static flag makes instances created later start with software rendering, and
            // this element switches now; no new open is started here.
            if (errorState == ActualState.RenderingError)
            {
                log.Info("Forcing software rendering");
                ForceSoftwareRendering = true;
                videoElement.ForceSoftwareRendering = true;
            }

            // Same pattern for audio: later instances and this element stop rendering audio.
            if (errorState == ActualState.NoAudioHardware)
            {
                ForceNoAudioHardware = true;
                videoElement.RenderAudio = false;
            }

            ActualState = errorState;
            // Drops any pending request, so it is not replayed on a later successful open unless
            // it is set again.
            RequestedState = RequestedState.NoChange;
        }

        /// <summary>
        /// Closes the element; an InvalidOperationException from Close is logged and swallowed, so
        /// the timer is still stopped and isConnected still cleared.
        /// </summary>
        private void CloseVideo()
        {
            log.Info("Close video");

            try
            {
                videoElement.Close();
            }
            catch(InvalidOperationException e)
            {
                Log.Error("Error closing video {0}", e);
            }

            positionUpdateTimer.IsEnabled = false;
            isConnected = false;
        }

        /// <summary>
        /// Seeks only for outside writes to Position made while connected; before that, VideoOpened
        /// seeks once the stream is open.
        /// </summary>
        private void SetVideoElementPosition()
        {
            if(!ignorePositionUpdates && isConnected)
            {
                SetPosition();
            }
        }

        /// <summary>
        /// Copies the element's position into Position with the guard raised, so the property
        /// callback skips the seek back.
        /// </summary>
        private void UpdatePosition()
        {
            ignorePositionUpdates = true;

            Position = videoElement.Position;

            ignorePositionUpdates = false;
        }

        /// <summary>
        /// Only a StreamError event sets IsStreamError; other codes are only logged. The flag is
        /// cleared again only when the next open starts.
        /// </summary>
        void VideoElementGraphError(object sender, GraphErrorArgs args)
        {
            log.Info("GraphError - ErrorCode: {0}, EventCode: {1}", args.ErrorCode, args.EventCode);

            if(args.EventCode == GraphEventCode.StreamError)
            {
                IsStreamError = true;
            }
        }

        void VideoElementStateChanged(object sender, GraphStateChangedEventArgs args)
        {
            log.Info("StateChanged - State: {0}, IsConnected: {1}", args.State.ToString(), isConnected);
            // Every element state change is mapped into ActualState, so ActualState follows the
            // element rather than the requested state.
            ActualState = StateConverter.ToActualState(args.State);

            // The timer is enabled only when connected, Playing and given an interval. It is
            // turned off by Pause, Stop, MediaEnded or Close, not by other states reported here.
            if(isConnected && ActualState == ActualState.Playing)
            {
                if(PositionUpdateInterval != null)
                {
                    positionUpdateTimer.Interval = PositionUpdateInterval.Value;
                    positionUpdateTimer.IsEnabled = true;
                }
            }
        }

        void VideoElementMediaEnded(object sender, EventArgs e)
        {
            log.Info("MediaEnded");

            // Stopping the timer leaves Position at its last sampled value rather than the exact
            // end.
            ActualState = ActualState.MediaEnded;
            positionUpdateTimer.IsEnabled = false;
        }

        void VideoElementBufferingChanged(object sender, BufferingChangedEventArgs args)
        {
            log.Debug("Buffering Changed to {0}", args.IsBuffering);
        }

        /// <summary>
        /// Handlers are attached on Loaded and removed on Unloaded, so the timer and size events do
        /// not reach a control that has been unloaded.
        /// </summary>
        private void VideoControlLoaded(object sender, RoutedEventArgs e)
        {
            positionUpdateTimer.Tick += PositionTimerTick;
            videoElement.SizeChanged += UpdateResolution; 
        }

        private void VideoControlUnloaded(object sender, RoutedEventArgs e)
        {
            positionUpdateTimer.Tick -= PositionTimerTick;
            videoElement.SizeChanged -= UpdateResolution; 
        }

        /// <summary>
        /// Uses the element's natural video size, not the layout size carried by the event args.
        /// </summary>
        private void UpdateResolution(object sender, SizeChangedEventArgs e)
        {
            Resolution = new Size (NaturalWidth, NaturalHeight);
        }

        private void PositionTimerTick(object sender, EventArgs e)
        {
            UpdatePosition();
        }
    }
}
