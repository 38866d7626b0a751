/*
 * Wraps one camera as a thumbnail entry and owns a thumbnail video view model from the provider.
 * The video is built at standard-definition quality, muted, with a low-latency quality mode.
 * Replacing the camera builds a new video and copies the old one's selection and streaming state
 * onto it. Selection and the streaming calls forward to whichever video is current.
 */
using System;
using Telvonex.UI.Mvvm;
using Services.Components.Cameras;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.LiveView.Private.Thumbnails
{
    internal class LiveCameraViewModel : ViewModelBase, ILiveCameraViewModel
    {
        private readonly Func<CameraControlViewModelParameters, IThumbnailCameraControlViewModel> videoProvider;
        private Camera camera;
        /// <summary>
        /// Never null after construction, because the constructor calls UpdateVideo; it is replaced
        /// each time Camera is set.
        /// </summary>
        private IThumbnailCameraControlViewModel video;

        public LiveCameraViewModel(Camera camera, Func<CameraControlViewModelParameters, IThumbnailCameraControlViewModel> videoProvider)
        {
            this.camera = camera;
            this.videoProvider = videoProvider;
            UpdateVideo();
        }

        #region ILiveCameraViewModel members.

        public Camera Camera
        {
            get
            {
                return camera;
            }
            set
            {
                // Streaming on the old video is turned off before the swap, then its selected and
                // streaming state are reapplied to the new one. Example: a selected, streaming
                // thumbnail keeps both flags on the new camera while the old video stops.
                var oldVideo = video;
                var wasStreaming = oldVideo.IsStreamingEnabled;
                oldVideo.IsStreamingEnabled = false;
                camera = value;
                UpdateVideo();
                video.IsSelected = oldVideo.IsSelected;
                video.IsStreamingEnabled = wasStreaming;
                // Name, video and selection may all differ after the swap, so every property is
                // announced.
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsSelected
        {
            get
            {
                return video.IsSelected;
            }
            set
            {
                video.IsSelected = value;
                NotifyAllPropertiesChanged();
            }
        }

        public string CameraName
        {
            get
            {
                return camera.Name;
            }
        }

        public ICameraControlViewModel Video
        {
            get
            {
                return video;
            }
        }

        public void StartStreaming()
        {
            Video.IsStreamingEnabled = true;
        }

        public void StopStreaming()
        {
            Video.IsStreamingEnabled = false;
        }

        #endregion ILiveCameraViewModel members.

        private void UpdateVideo()
        {
            // Only camera and quality are passed; the flags for motion detection, PTZ, split, full
            // screen and sequence keep their false defaults.
            video = videoProvider(new CameraControlViewModelParameters(camera, StreamProfileQuality.Sd));
            video.Volume = 0;
            video.QualityMode = LantaRia.H264QualityMode.QualityOverBalancedLowLatency;
        }
    }
}
