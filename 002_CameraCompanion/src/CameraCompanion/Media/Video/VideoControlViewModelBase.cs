/*
 * Base view model for a live video control. It reads cached device parameters for its camera,
 * registers a live connection point with the streaming session service, and publishes a connection
 * URL and a Play request for the view to act on; stopping reverses this. Each start gets a session
 * Guid, and continuations compare against it under syncRoot so that results from a superseded or
 * stopped start are dropped. The view reports ActualState back: healthy states reset the
 * reconnection timer, while error states schedule a delayed Connect that StopLiveView can cancel.
 * Derived classes decide whether starting is allowed and may override profile selection and the
 * capability and data-rate hooks.
 */
namespace CameraCompanion.Media.Video {
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Core.Threading;
    using Telvonex.UI.Mvvm;
    using Telvonex.Vapix;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Parameters;
    using CameraCompanion.Media.Status;
    using CameraCompanion.Media.StreamingSessions;
    using CameraCompanion.Media.StreamProfiles;
    using Media.Streaming;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using LantaRia;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "It is not vital to dispose CancellationTokenSource.")]
    internal abstract class VideoControlViewModelBase : ViewModelBase, IVideoControlViewModel {
        private readonly IStreamingSessionService streamingSessionService;
        private readonly IDeviceParametersCache parametersCache;
        private readonly ICameraStatusControlViewModel cameraStatusControlViewModel;
        private readonly IUrlBuilder urlBuilder;
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly IReconnectionTimer reconnectionTimer;
        private readonly ILog log = Log.Create();
        private readonly object syncRoot = new object();
        /// <summary>
        /// Set by StartConnection and taken out by StopLiveView; Connect does nothing while it is
        /// null.
        /// </summary>
        private LiveConnectionPoint connectionPoint;
        /// <summary>
        /// Created by each start and cancelled and disposed by stop; Reconnect returns early while
        /// it is null, so a reconnect can only be scheduled between a start and the next stop.
        /// </summary>
        private CancellationTokenSource reconnectCancellation;
        /// <summary>
        /// Each start writes a fresh value and stop resets it; an async start keeps its own copy
        /// and returns quietly once the two differ.
        /// </summary>
        private Guid sessionId;

        protected VideoControlViewModelBase(VideoControlViewModelParameters parameters,
            IStreamingSessionService streamingSessionService, IDeviceParametersCache parametersCache,
            ICameraStatusControlViewModel cameraStatusControlViewModel, IUrlBuilder urlBuilder,
            IStreamProfileSettingsService streamProfileSettingsService, IReconnectionTimer reconnectionTimer) {
            // Only the parameters object is checked; the service arguments are stored as given.
            Parameter.RequiresNotNull(parameters);
            this.streamingSessionService = streamingSessionService;
            this.parametersCache = parametersCache;
            this.cameraStatusControlViewModel = cameraStatusControlViewModel;
            this.urlBuilder = urlBuilder;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.reconnectionTimer = reconnectionTimer;
            this.Camera = parameters.Camera;
            this.StreamProfileQuality = parameters.Quality;
            // Stays the identity matrix until the first video information arrives through
            // SetTransformationMatrix.
            this.VideoTransformationMatrix = new Matrix();
        }

        public bool IsStreamingEnabled {
            // Stop clears ConnectionUrl but not RequestedState, so this reads false after
            // StopLiveView even when RequestedState is still Play.
            get { return this.RequestedState == RequestedState.Play && this.ConnectionUrl != null; }
            set {
                // A true value when starting is not allowed goes to the stop branch, the same as
                // false. The start is not awaited here.
                if (value && this.IsAllowedToStart) {
                    this.StartLiveViewAsync().FailOnFaulted();
                } else {
                    this.StopLiveView();
                }
            }
        }
        public Camera Camera { get; private set; }
        public RequestedState RequestedState {
            get { return this.Get<RequestedState>("RequestedState"); }
            set { this.Set(value, "RequestedState"); }
        }

        public ActualState ActualState {
            get { return this.Get<ActualState>("ActualState"); }
            set {
                if (this.ActualState != value) {
                    // A Playing report is discarded when streaming is not allowed, leaving the
                    // state unchanged.
                    if (value == ActualState.Playing && !this.IsAllowedToStart) {
                        return;
                    }

                    // Stopped after None is stored without reporting, so stopping a control that
                    // never ran neither updates the status view nor touches the reconnection
                    // timer.
                    if (value == ActualState.Stopped && this.ActualState == ActualState.None) {
                        this.Set(value, "ActualState");
                        return;
                    }

                    this.Set(value, "ActualState");
                    this.cameraStatusControlViewModel.ReportVideoControlStatus(value);
                    // Runs after the new state is stored, because ReportConnectionStatus reads
                    // ActualState to decide between resetting the timer and reconnecting.
                    this.ReportConnectionStatus();
                }
            }
        }
        public Uri ConnectionUrl {
            get { return this.Get<Uri>("ConnectionUrl"); }
            private set { this.Set(value, "ConnectionUrl"); }
        }

        public int Volume {
            get { return this.Get<int>("Volume"); }
            set { this.Set(value, "Volume"); }
        }

        public H264QualityMode QualityMode {
            get { return this.Get<H264QualityMode>("QualityMode"); }
            set { this.Set(value, "QualityMode"); }
        }

        public bool HasAudio {
            get { return this.Get<bool>("HasAudio"); }
            set { this.Set(value, "HasAudio"); }
        }

        public bool ReuseControl {
            get { return this.Get<bool>("ReuseControl"); }
            set { this.Set(value, "ReuseControl"); }
        }

        public Matrix VideoTransformationMatrix {
            get { return this.Get<Matrix>("VideoTransformationMatrix"); }
            private set { this.Set(value, "VideoTransformationMatrix"); }
        }

        public ICameraStatusControlViewModel CameraStatusControlViewModel {
            get { return this.cameraStatusControlViewModel; }
        }

        protected StreamProfileQuality StreamProfileQuality { get; private set; }

        protected abstract bool IsAllowedToStart { get; }

        public void UpdateCameras(System.Collections.Generic.IList<Camera> camerasToUpdate) {
            // Matches on Id; when no camera in the list has that Id, the current camera is kept.
            // Replacing the camera does not restart a running stream.
            var refreshedCamera = camerasToUpdate.FirstOrDefault(camera => camera.Id == this.Camera.Id);
            if (refreshedCamera != null) {
                this.Camera = refreshedCamera;
            }
        }

        public override async Task OnLoadedAsync() {
            await base.OnLoadedAsync();

            this.log.Info("Loaded: Starting live view for {0}", this.Camera);

            if (this.IsAllowedToStart) {
                this.cameraStatusControlViewModel.ReportConnecting();
                await this.StartLiveViewAsync();
            } else {
                this.cameraStatusControlViewModel.ReportNoStreamingAllowed();
            }
        }

        public override void OnUnloaded() {
            base.OnUnloaded();

            this.log.Info("Unloaded: Stopping live view for {0}", this.Camera);
            // Goes through the IsStreamingEnabled setter, whose false branch calls StopLiveView.
            this.IsStreamingEnabled = false;
        }

        protected virtual void NotifyCapabilitiesUpdated(CachedParameters cachedParameters) {
        }

        protected async Task StartLiveViewAsync() {
            // Returns while already playing, so no new session or cancellation source is created.
            if (this.ActualState == ActualState.Playing) {
                return;
            }

            Log.Debug("Start LiveView for camera: {0}", this.Camera.SerialNumber);
            Guid currentSessionId;
            // The session id and its cancellation source are replaced together under the lock, so
            // Reconnect and StopLiveView always see a matching pair.
            lock (this.syncRoot) {
                currentSessionId = Guid.NewGuid();
                this.sessionId = currentSessionId;
                this.reconnectCancellation = new CancellationTokenSource();
            }

            try {
                var cachedParameters = await this.parametersCache.GetParametersAsync(this.Camera.Id);
                lock (this.syncRoot) {
                    // A stop or a newer start may have run during the await; in that case this
                    // start ends without touching any state.
                    if (currentSessionId != this.sessionId) {
                        return;
                    }

                    this.NotifyCapabilitiesUpdated(cachedParameters);
                }

                // The rest continues as a later continuation, so the session check is repeated
                // before connecting.
                await Task.Yield();
                lock (this.syncRoot) {
                    if (currentSessionId != this.sessionId) {
                        return;
                    }

                    this.StartConnection(cachedParameters);
                }
            } catch (CameraRemovedException) {
                lock (this.syncRoot) {
                    if (currentSessionId != this.sessionId) {
                        return;
                    }

                    this.cameraStatusControlViewModel.ReportCameraRemoved();
                }
            } catch (VapixException exception) {
                lock (this.syncRoot) {
                    if (currentSessionId != this.sessionId) {
                        return;
                    }

                    // Credential failures get their own report; every other VapixException is
                    // reported as no contact.
                    if (exception is InvalidCredentialsException) {
                        this.cameraStatusControlViewModel.ReportInvalidCredentials();
                    } else {
                        this.cameraStatusControlViewModel.ReportNoContact();
                    }
                }
            }
        }

        protected void StopLiveView() {
            LiveConnectionPoint localConnectionPoint;
            // Cancelling first stops any pending reconnect delay, and the connection point is
            // taken out under the lock so a concurrent Connect cannot reuse it.
            lock (this.syncRoot) {
                if (this.reconnectCancellation != null) {
                    this.reconnectCancellation.Cancel();
                    this.reconnectCancellation.Dispose();
                    this.reconnectCancellation = null;
                }

                this.sessionId = Guid.Empty;

                localConnectionPoint = this.connectionPoint;
                this.connectionPoint = null;
            }

            this.ConnectionUrl = null;

            if (localConnectionPoint != null) {
                this.cameraStatusControlViewModel.StopListening();

                // The captured local copy is unregistered five seconds later, so a start made in
                // the meantime keeps its own new connection point registered.
                TaskBuilder.Delay(TimeSpan.FromSeconds(5))
                    .Then(() => this.streamingSessionService.UnregisterConnectionPoint(localConnectionPoint))
                    .FailOnFaulted();
            }

            // Goes through the ActualState setter: it reports and resets the reconnection timer,
            // except when the state was still None.
            this.ActualState = ActualState.Stopped;
        }

        protected virtual ILiveMediaConfiguration GetLiveViewConfig(int videoSourceIndex,
            CachedParameters cachedParameters) {
            // For example, StreamProfileQuality.Low yields the default low profile name for this
            // camera's source index, wrapped into a configuration.
            string streamProfileName = this.GetCameraStreamProfileName(
                    this.StreamProfileQuality, videoSourceIndex, cachedParameters);

            return new LiveMediaConfiguration(streamProfileName);
        }

        protected virtual string GetCameraStreamProfileName(StreamProfileQuality quality, int videoSourceIndex, 
            CachedParameters cachedParameters) {
            // Only Low selects the low profile; any other quality selects the high profile. Both
            // calls pass the device's multiple-port and multiple-view flags and the source index.
            if (quality == StreamProfileQuality.Low) {
                return this.streamProfileSettingsService.GetDefaultLowProfileName(
                    cachedParameters.IsMultiplePortDevice, cachedParameters.IsMultipleViewDevice, videoSourceIndex);
            } else {
                return this.streamProfileSettingsService.GetDefaultHighProfileName(
                    cachedParameters.IsMultiplePortDevice, cachedParameters.IsMultipleViewDevice, videoSourceIndex);
            }
        }

        protected virtual void UpdateDataRate(DataRate dataRate) {
        }

        private void ReportConnectionStatus() {
            this.log.Debug("Connection status reported: {0}", this.ActualState);

            // Stopped, Paused and Playing count as successful connections; every error or ended
            // state schedules a reconnect, and None and Connecting are left alone.
            switch (this.ActualState) {
                case ActualState.Stopped:
                case ActualState.Paused:
                case ActualState.Playing:
                    this.reconnectionTimer.ReportSuccess();
                    break;
                case ActualState.NotReady:
                case ActualState.DecoderError:
                case ActualState.RenderingError:
                case ActualState.MediaComponentError:
                case ActualState.NoAudioHardware:
                case ActualState.ConnectionError:
                case ActualState.MediaEnded:
                    this.Reconnect();
                    break;
                case ActualState.None:
                case ActualState.Connecting:
                    break;
                default:
                    // Reached only by a value not listed above; no timer call or reconnect
                    // follows.
                    Asserter.Fail("Unknown state: " + this.ActualState);
                    break;
            }
        }

        /// <summary>
        /// Called from StartLiveViewAsync while syncRoot is held; Connect takes the same lock again
        /// on this thread. The connection point must be stored before Connect, which reads it.
        /// </summary>
        private void StartConnection(CachedParameters cachedParameters) {
            ILiveMediaConfiguration liveViewConfig = this.GetLiveViewConfig(
                    this.Camera.VideoSourceIndex, cachedParameters);
            // The identifier is a new Guid on every start, so each session gets a distinct live
            // URL from the URL builder.
            LiveConnectionPoint liveConnectionPoint = new LiveConnectionPoint(
						new MediaServerInformation(
							this.Camera.Address, this.Camera.Port, this.Camera.Credentials, this.Camera.VideoSourceIndex), Guid.NewGuid(),
                this.SetTransformationMatrix, this.UpdateDataRate, liveViewConfig);
            this.streamingSessionService.RegisterConnectionPoint(liveConnectionPoint);

            this.cameraStatusControlViewModel.StartListening(liveConnectionPoint);
            this.connectionPoint = liveConnectionPoint;
            this.Connect();
        }

        /// <summary>
        /// The list needs at least eight elements; elements 0, 3, 1 and 4 become M11, M12, M21 and
        /// M22, and elements 6 and 7 become the offsets. A shorter list throws from the indexer.
        /// </summary>
        private void SetTransformationMatrix(VideoInformation videoInformation) {
            var matrixArray = videoInformation.VideoTransformationMatrix.ToList();
            this.VideoTransformationMatrix = new Matrix(
                matrixArray[0], matrixArray[3], matrixArray[1], matrixArray[4], matrixArray[6], matrixArray[7]);
        }

        private void Connect() {
            // Also runs from a reconnect delay after a stop that did not cancel it; the null check
            // below then leaves the URL and requested state untouched.
            lock (this.syncRoot) {
                LiveConnectionPoint localConnectionPoint = this.connectionPoint;
                if (localConnectionPoint != null) {
                    this.log.Info("Connecting live view");

                    this.ConnectionUrl = null; // cleanup first.
                    this.ConnectionUrl = this.urlBuilder.CreateLiveUrl(localConnectionPoint.Identifier);
                    // Set after the URL, so a view that reacts to Play finds the new URL already
                    // in place.
                    this.RequestedState = RequestedState.Play;
                }
            }
        }

        private void Reconnect() {
            CancellationToken localCancellationToken;
            lock (this.syncRoot) {
                // Null means the control was stopped or never started, so no reconnect is
                // scheduled.
                if (this.reconnectCancellation == null) {
                    Log.Warn("reconnectionCancellation is null while trying to reconnect");
                    return;
                }
                // The token is copied under the lock because StopLiveView disposes the source and
                // sets the field to null.
                localCancellationToken = this.reconnectCancellation.Token;
            }
            
            this.ReuseControl = true;
            // The delay comes from the reconnection timer, which ReportSuccess resets once a
            // healthy state is reported. A cancelled delay skips Connect and is absorbed by the
            // empty Canceled handler.
            TaskBuilder.Delay(this.reconnectionTimer.NextReconnectionInterval(), localCancellationToken)
                .Then(() => this.Connect())
                .Canceled(() => { });
        }
    }
}
