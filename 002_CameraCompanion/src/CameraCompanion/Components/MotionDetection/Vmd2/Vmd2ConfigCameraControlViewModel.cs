/*
 * Sets up the shared camera view model base for the VMD2 setup dialog. Audio volume starts at
 * zero, H.264 quality mode starts at OptimalQuality, and the view model always reports that it is
 * allowed to start. VideoHeight and VideoWidth are stored values, held through the base's property
 * helper, that the view sets and reads.
 */
namespace CameraCompanion.Components.MotionDetection.Vmd2
{
    using LantaRia;
    using CameraCompanion.Components.LiveView;
    using CameraCompanion.Components.Media;
    using Services.Components.CameraCapabilities;
    using Services.Components.StreamingSessions;
    using Services.Components.StreamProfiles;

    public class Vmd2ConfigCameraControlViewModel : CameraControlViewModelBase, IVmd2ConfigCameraControlViewModel
    {
        public Vmd2ConfigCameraControlViewModel(CameraControlViewModelParameters parameters, IStreamingSessionService streamingSessionService, ICapabilitiesService capabilitiesService, ICameraStatusControlViewModel cameraStatusControlViewModel, IUrlBuilder urlBuilder, IStreamProfileSettingsService streamProfileSettingsService, IReconnectionTimer reconnectionTimer) : base(parameters, streamingSessionService, capabilitiesService, cameraStatusControlViewModel, urlBuilder, streamProfileSettingsService, reconnectionTimer)
        {
            this.Volume = 0;
            QualityMode = H264QualityMode.OptimalQuality;
        }

        public double VideoHeight
        {
            get => Property(() => VideoHeight);
            set => Property(() => VideoHeight, value);
        }

        public double VideoWidth
        {
            get => Property(() => VideoWidth);
            set => Property(() => VideoWidth, value);
        }

        /// <summary>
        /// Returns true unconditionally, with no check on the parameters or the camera's state.
        /// </summary>
        protected override bool IsAllowedToStart => true;
    }
    
}
