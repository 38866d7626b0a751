/*
 * Abstract base for a live camera view model that drives a video player through bindable
 * properties. It fetches the camera's capabilities, registers a LiveConnectionPoint with the
 * streaming session service, then publishes a live URL with a Play request. Each start stores a
 * new session GUID under syncRoot, and async continuations act only while that GUID is still
 * current, so a stop or a newer start discards stale results. The player reports back through
 * ActualState. On error states that setter schedules a delayed Connect, which StopLiveView can
 * cancel. Subclasses gate starting through IsAllowedToStart and may override profile selection,
 * the capability hook and the data rate hook.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix;

using LantaRia;

using CameraCompanion.Components.Media;

using Services.Components.Cameras;
using Services.Components.CameraCapabilities;
using Services.Components.MediaStreaming;
using Services.Components.StreamingSessions;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.LiveView
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "It is not vital to dispose CancellationTokenSource.")]
    public abstract class CameraControlViewModelBase : ViewModelBase, ICameraControlViewModel
    {
        private readonly ILog log = Log.Create();
        private readonly IStreamingSessionService streamingSessionService;
        private readonly ICapabilitiesService capabilitiesService;
        private readonly ICameraStatusControlViewModel cameraStatusControlViewModel;
        private readonly IUrlBuilder urlBuilder;
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        /// <summary>
        /// Gives successive reconnect delays and is told of success whenever the player reports
        /// Stopped, Paused or Playing.
        /// </summary>
        private readonly IReconnectionTimer reconnectionTimer;
        private readonly bool isMotionDetectionStream;
        /// <summary>
        /// Guards sessionId, reconnectCancellation and connectionPoint, which are read and written
        /// from async continuations and delayed callbacks.
        /// </summary>
        private readonly object syncRoot = new object();
        
        private LiveConnectionPoint connectionPoint;
        /// <summary>
        /// Created on each start and cancelled and cleared by StopLiveView. Reconnect schedules
        /// nothing while it is null.
        /// </summary>
        private CancellationTokenSource reconnectCancellation;
        /// <summary>
        /// Guid.Empty after a stop; each start captures its own GUID and compares it against this
        /// field after every await.
        /// </summary>
        private Guid sessionId;
        
        protected CameraControlViewModelBase
        (
            CameraControlViewModelParameters parameters,
            IStreamingSessionService streamingSessionService,
            ICapabilitiesService capabilitiesService,
            ICameraStatusControlViewModel cameraStatusControlViewModel,
            IUrlBuilder urlBuilder,
            IStreamProfileSettingsService streamProfileSettingsService,
            IReconnectionTimer reconnectionTimer
        )
        {
            // Only parameters is checked; the services are stored as given.
            Parameter.RequiresNotNull(parameters);

            this.streamingSessionService = streamingSessionService;
            this.capabilitiesService = capabilitiesService;
            this.cameraStatusControlViewModel = cameraStatusControlViewModel;
            this.urlBuilder = urlBuilder;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.reconnectionTimer = reconnectionTimer;

            Camera = parameters.Camera;
            StreamProfileQuality = parameters.Quality;
            isMotionDetectionStream = parameters.IsMotionDetectionStream;

            // Starts as the identity matrix until the stream reports its own transformation.
            VideoTransformationMatrix = new Matrix();
        }

        /// <summary>
        /// Checked before every start and before a Playing state is accepted.
        /// </summary>
        protected abstract bool IsAllowedToStart
        {
            get;
        }

        public bool IsStreamingEnabled
        {
            get
            {
                // True only while Play is requested and a URL is set, so it turns false as soon as
                // StopLiveView clears ConnectionUrl.
                return RequestedState == RequestedState.Play && ConnectionUrl != null;
            }

            set
            {
                // Setting true while starting is not allowed stops instead of starting. The start
                // task is not awaited, and faults go to FailOnFaulted.
                if (value && IsAllowedToStart)
                {
                    StartLiveViewAsync().FailOnFaulted();
                }
                else
                {
                    StopLiveView();
                }
            }
        }

        public Camera Camera
        {
            get;
            private set;
        }

        public RequestedState RequestedState
        {
            get { return Get<RequestedState>(); }
            set { Set(value); }
        }

        public ActualState ActualState
        {
            get { return Get<ActualState>(); }
            set 
            {
                if (ActualState != value)
                {
                    if (value == ActualState.Playing)
                    {
                        //don't start streaming if computer is not capable to do so
                        if (!IsAllowedToStart)
                        {
                            return;
                        }
                    }

                    //special case when the device is not playing, but is paused, then the control 
                    //stops the stream directly and would like to preserve actual state as paused
                    if (value == ActualState.Stopped && ActualState == ActualState.Paused)
                    {
                        // Stopped is stored without being reported, so neither the status control
                        // nor the reconnect logic sees it.
                        Set(value);
                        return;
                    }

                    Set(value);
                    // Every other change is pushed to the status control, and
                    // ReportConnectionStatus then either resets the reconnect backoff or schedules
                    // a reconnect.
                    cameraStatusControlViewModel.ReportVideoControlStatus(value);
                    ReportConnectionStatus();
                }
            }
        }

        public Uri ConnectionUrl
        {
            get { return Get<Uri>(); }
            private set { Set(value); }
        }

        public int Volume
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public H264QualityMode QualityMode
        {
            get { return Get<H264QualityMode>(); }
            set { Set(value); }
        }

        public bool HasAudio
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ReuseControl
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public Matrix VideoTransformationMatrix
        {
            get { return Get<Matrix>(); }
            private set { Set(value); }
        }

        public ICameraStatusControlViewModel CameraStatusControlViewModel
        {
            get { return cameraStatusControlViewModel; }
        }

        protected StreamProfileQuality StreamProfileQuality
        {
            get;
            private set;
        }

        public void UpdateCameras(IList<Camera> camerasToUpdate)
        {
            // Matches by Id. A list without this camera leaves Camera unchanged, and a replaced
            // Camera only takes effect at the next start.
            var cameraToUpdate = camerasToUpdate.FirstOrDefault(camera => camera.Id == Camera.Id);

            if (cameraToUpdate != null)
            {
                Camera = cameraToUpdate;
            }
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();

            log.Info("Loaded: Starting live view for {0}", Camera);

            // When streaming is not allowed, only that status is reported. Otherwise Connecting is
            // shown first and the start is awaited, so any unhandled failure surfaces here.
            if (IsAllowedToStart)
            {
                cameraStatusControlViewModel.ReportConnecting();

                await StartLiveViewAsync();
            }
            else
            {
                cameraStatusControlViewModel.ReportNoStreamingAllowed();
            }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            log.Info("Unloaded: Stopping live view for {0}", Camera);

            // Goes through the IsStreamingEnabled setter, which stops because the value is false.
            IsStreamingEnabled = false;
        }

        protected virtual void NotifyCapabilitiesUpdated(Capabilities capabilities)
        {
        }

        protected async Task StartLiveViewAsync()
        {
            // Only Playing short-circuits; any other state, including Connecting, begins a new
            // session.
            if (ActualState == ActualState.Playing)
            {
                return;
            }

            Log.Debug("Start LiveView for camera: {0}", Camera.SerialNumber);

            // The new GUID supersedes any earlier start, so an earlier fetch that is still running
            // will find its GUID stale and drop its results.
            var guid = Guid.NewGuid();
            lock (syncRoot)
            {
                sessionId = guid;
                reconnectCancellation = new CancellationTokenSource();
            }

            // Only CameraRemovedException and VapixException become status reports, and only for
            // the current session; any other exception reaches the caller.
            try
            {
                var capabilities = await capabilitiesService.GetCapabilitiesAsync(Camera.Id);

                // A StopLiveView or a newer start during the capability fetch changes sessionId,
                // and this start then quietly ends.
                lock (syncRoot)
                {
                    if (guid == sessionId)
                    {
                        NotifyCapabilitiesUpdated(capabilities);
                    }
                }

                // Connecting happens in a later continuation than the subclass notification, so
                // the session is checked again afterwards.
                await Task.Yield();

                lock (syncRoot)
                {
                    if (guid == sessionId)
                    {
                        StartConnection(capabilities);
                    }
                }
            }
            catch (CameraRemovedException)
            {
                lock (syncRoot)
                {
                    if (guid == sessionId)
                    {
                        cameraStatusControlViewModel.ReportCameraRemoved();
                    }   
                }
            }
            catch (VapixException exception)
            {
                lock (syncRoot)
                {
                    if (guid == sessionId)
                    {
                        // This exception arrived through the VapixException catch; invalid
                        // credentials get their own report and every other Vapix failure counts as
                        // no contact.
                        if (exception is InvalidCredentialsException)
                        {
                            cameraStatusControlViewModel.ReportInvalidCredentials();
                        }
                        else
                        {
                            cameraStatusControlViewModel.ReportNoContact();
                        }
                    }
                }
            }
        }
    
        protected void StopLiveView()
        {
            LiveConnectionPoint localConnectionPoint;
            // In one locked step: cancel any pending reconnect, end the session so in-flight
            // starts drop their results, and take the connection point.
            lock (syncRoot)
            {
                if (reconnectCancellation != null)
                {
                    reconnectCancellation.Cancel();
                    reconnectCancellation.Dispose();
                    reconnectCancellation = null;
                }

                sessionId = Guid.Empty;
                localConnectionPoint = connectionPoint;
                connectionPoint = null;
            }
                
            // Clearing the URL alone makes IsStreamingEnabled false; RequestedState is not changed
            // here.
            ConnectionUrl = null;
            if (localConnectionPoint != null)
            {
                cameraStatusControlViewModel.StopListening();
            
                // The captured connection point is unregistered after a five second delay, without
                // blocking the caller.
                Telvonex.Core.Threading.TaskBuilder.Delay(TimeSpan.FromSeconds(5))
                                               .Then(() => streamingSessionService.UnregisterConnectionPoint(localConnectionPoint))
                                               .FailOnFaulted();
            }

            // Goes through the ActualState setter; if the player was Paused, Stopped is stored
            // without being reported.
            ActualState = ActualState.Stopped;
        }

        protected virtual ILiveMediaConfiguration GetLiveViewConfig
        (
            int videoSourceIndex,
            Capabilities capabilities
        )
        {
            string profileName;

            // A motion detection stream on a device with multiple views takes the high profile
            // prefix whatever the quality. Otherwise the quality picks the low or high default for
            // this port layout, view layout and source index.
            if (isMotionDetectionStream && capabilities.HasMultipleViews)
            {
                profileName = streamProfileSettingsService.GetDefaultHighProfileNamePrefix();
            }
            else if (StreamProfileQuality == StreamProfileQuality.Low)
            {
                profileName = streamProfileSettingsService.GetDefaultLowProfileName(capabilities.IsMultiplePortDevice, 
                                                                                     capabilities.HasMultipleViews, 
                                                                                     videoSourceIndex);
            }
            else
            {
                profileName = streamProfileSettingsService.GetDefaultHighProfileName(capabilities.IsMultiplePortDevice, 
                                                                                      capabilities.HasMultipleViews, 
                                                                                      videoSourceIndex);
            }

            return new LiveMediaConfiguration(isMotionDetectionStream, profileName);
        }

        protected virtual void UpdateDataRate(DataRate dataRate)
        {
        }

        private void ReportConnectionStatus()
        {
            log.Debug("Connection status reported: {0}", ActualState);

            // Stable states reset the backoff, error states schedule a reconnect, None and
            // Connecting do nothing, and an unknown value fails an assertion.
            switch (ActualState)
            {
                case ActualState.Stopped:
                case ActualState.Paused:
                case ActualState.Playing:
                    {
                        reconnectionTimer.ReportSuccess();
                        break;
                    }
                case ActualState.NotReady:
                case ActualState.DecoderError:
                case ActualState.RenderingError:
                case ActualState.MediaComponentError:
                case ActualState.NoAudioHardware:
                case ActualState.ConnectionError:
                case ActualState.MediaEnded:
                    {
                        Reconnect();
                        break;
                    }
                case ActualState.None:
                case ActualState.Connecting:
                    break;

                default:
                    Asserter.Fail("Unknown state: " + ActualState);
                    break;
            }
        }

        private void StartConnection(Capabilities capabilities)
        {
            // Runs inside StartLiveViewAsync's lock, so registration, listening and Connect finish
            // before a stop or a newer start can intervene. Connect's own lock re-enters on the
            // same thread.
            var liveViewConfig = GetLiveViewConfig(Camera.VideoSourceIndex, capabilities);
            var mediaServerInformation = new MediaServerInformation(Camera.Address, 
                                                                    Camera.Port, 
                                                                    Camera.Credentials, 
                                                                    capabilities.HasMultipleViews && isMotionDetectionStream ? 0 : Camera.VideoSourceIndex);

            // Each connection point gets its own GUID, from which Connect builds the URL; the two
            // callbacks feed the matrix and the data rate back into this view model.
            var newConnectionPoint = new LiveConnectionPoint
            (
                mediaServerInformation,
                Guid.NewGuid(),
                SetTransformationMatrix,
                UpdateDataRate,
                liveViewConfig
            );

            streamingSessionService.RegisterConnectionPoint(newConnectionPoint);
            cameraStatusControlViewModel.StartListening(newConnectionPoint);

            connectionPoint = newConnectionPoint;
            Connect();
        }

        private void SetTransformationMatrix(VideoInformation videoInformation)
        {
            // Needs at least eight values. Indexes 0, 3, 1 and 4 become M11, M12, M21 and M22, and
            // 6 and 7 become OffsetX and OffsetY.
            List<double> transformationMatrixValues = videoInformation.VideoTransformationMatrix.ToList();
            VideoTransformationMatrix = new Matrix(transformationMatrixValues[0], 
                                                   transformationMatrixValues[3], 
                                                   transformationMatrixValues[1], 
                                                   transformationMatrixValues[4], 
                                                   transformationMatrixValues[6], 
                                                   transformationMatrixValues[7]);
        }

        private void Connect()
        {
            // Reached from StartConnection and from the reconnect delay; it does nothing once
            // StopLiveView has cleared connectionPoint.
            lock (syncRoot)
            {
                var localConnectionPoint = connectionPoint;
                if (localConnectionPoint != null)
                {
                    log.Info("Connecting live view");

                    //Hack: if we set the connection anyway, it won't play video if we don't teardown the player first!
                    ConnectionUrl = null; 

                    ConnectionUrl = urlBuilder.CreateLiveUrl(localConnectionPoint.Identifier);
                    // A Play request together with a non-null URL is what IsStreamingEnabled
                    // reports as true.
                    RequestedState = RequestedState.Play;
                }
            }
        }

        private void Reconnect()
        {
            CancellationToken token;
            lock (syncRoot)
            {
                // Null means the view was stopped, so no reconnect is scheduled.
                if (reconnectCancellation == null)
                {
                    Log.Warn("reconnectionCancellation is null while trying to reconnect");
                    return;
                }
                token = reconnectCancellation.Token;
            }

            // Set to true on the first reconnect and never reset in this class.
            ReuseControl = true;
            // Each attempt asks the timer for its next interval; a later stable state calls
            // ReportSuccess on the same timer.
            TimeSpan reconnectionInterval = reconnectionTimer.NextReconnectionInterval();

            // If StopLiveView cancels the token during the delay, Connect is skipped and the
            // cancellation is absorbed. If the delay completes, Connect still checks
            // connectionPoint.
            TaskBuilder.Delay(reconnectionInterval, token)
                       .Then(() => Connect())
                       .Canceled(() =>
                       {
                           //this is intentionally like this, it is enough to handle cancellation, nothing else should be done
                       });
        }
    }
}
