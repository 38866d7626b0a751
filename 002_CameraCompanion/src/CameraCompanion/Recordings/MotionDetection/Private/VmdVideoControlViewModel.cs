/*
 * Live video view model for motion detection screens, built on the shared video control base. At
 * construction it sets the volume to 0 and selects live-streaming H.264 quality, and it exposes
 * VideoWidth and VideoHeight as bindable values. For each live view it picks a stream profile name
 * and wraps it in a motion detection media configuration. Multiple-view devices use the default
 * high profile name prefix; other devices use the camera profile chosen by quality and source
 * index.
 */
using LantaRia;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.Status;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Controls;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using Telvonex.UI.Mvvm;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Cameras;
using Telvonex.UI;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class VmdVideoControlViewModel : VideoControlViewModelBase, IVmdVideoControlViewModel
    {
        private readonly IStreamProfileSettingsService streamProfileSettingsService;

        public VmdVideoControlViewModel(VideoControlViewModelParameters parameters, IStreamingSessionService streamingSessionService, IDeviceParametersCache parametersCache, ICameraStatusControlViewModel cameraStatusControlViewModel, IUrlBuilder urlBuilder, IStreamProfileSettingsService streamProfileSettingsService, IReconnectionTimer reconnectionTimer)
            : base(parameters, streamingSessionService, parametersCache, cameraStatusControlViewModel, urlBuilder, streamProfileSettingsService, reconnectionTimer)
        {
            this.streamProfileSettingsService = streamProfileSettingsService;

            this.Volume = 0;

            this.QualityMode = H264QualityMode.LiveStreaming;
        }

        public double VideoHeight
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public double VideoWidth
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Always true, so no condition in this class holds back starting the stream.
        /// </summary>
        protected override bool IsAllowedToStart
        {
            get { return true; }
        }

        protected override ILiveMediaConfiguration GetLiveViewConfig(int videoSourceIndex, CachedParameters cachedParameters)
        {
            bool isMultipleView = cachedParameters.IsMultipleViewDevice;
            // On multiple-view devices the quality setting and source index play no part in the
            // profile name, but the index still goes into the configuration.
            string streamProfileName = isMultipleView ? streamProfileSettingsService.GetDefaultHighProfileNamePrefix() : GetCameraStreamProfileName(this.StreamProfileQuality, videoSourceIndex, cachedParameters);
            return new MotionDetectionLiveMediaConfiguration(streamProfileName, isMultipleView, videoSourceIndex);
        }

    }
}
