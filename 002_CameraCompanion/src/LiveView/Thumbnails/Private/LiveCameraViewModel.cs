namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;
    using Telvonex.UI.Mvvm;
    using LantaRia;
    using CameraCompanion.Cameras;
    using CameraCompanion.LiveView.Private;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.Video;

    /// <summary>
    ///     A camera view model containing data to run and display a stream from a live camera.
    /// </summary>
    internal class LiveCameraViewModel : ViewModelBase, ILiveCameraViewModel
    {
        /// <summary>
        /// This factory is called again every time the camera changes, so each camera gets a fresh
        /// video view model.
        /// </summary>
        private readonly Func<VideoControlViewModelParameters, IThumbnailVideoControlViewModel> videoProvider;
        private IThumbnailVideoControlViewModel video;
        private Camera camera;

        /// <summary>
        ///     Creates a new instance of the <see cref="LiveCameraViewModel" /> class.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="videoProvider">A provider to create video view models.</param>
        public LiveCameraViewModel(
            Camera camera,
            Func<VideoControlViewModelParameters, IThumbnailVideoControlViewModel> videoProvider)
        {
            this.camera = camera;
            this.videoProvider = videoProvider;
            // Called here so that video is never null once construction finishes; the property
            // accessors below depend on this.
            this.UpdateVideo();
        }

        /// <summary>
        ///     Gets this camera.
        /// </summary>
        public Camera Camera
        {
            get
            {
                return this.camera;
            }

            set
            {
                // The old video must stop streaming before it is replaced, or two streams could
                // run for one thumbnail.
                var oldVideo = this.video;
                var wasStreaming = oldVideo.IsStreamingEnabled;
                oldVideo.IsStreamingEnabled = false;
                this.camera = value;
                this.UpdateVideo();
                // Selection and streaming state carry over to the new video, so a camera update
                // does not change what the user sees selected or playing.
                this.video.IsSelected = oldVideo.IsSelected;
                this.video.IsStreamingEnabled = wasStreaming;
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the camera (true) is selected or not (false).
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.video.IsSelected;
            }

            set
            {
                this.video.IsSelected = value;
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        ///     Gets the camera name.
        /// </summary>
        public string CameraName => this.camera.Name;

        /// <summary>
        ///     Gets the video for the camera.
        /// </summary>
        public IVideoControlViewModel Video => this.video;

        /// <summary>
        ///     Starts streaming video from the camera.
        /// </summary>
        public void StartStreaming()
        {
            this.Video.IsStreamingEnabled = true;
        }

        /// <summary>
        ///     Stops streaming video from the camera.
        /// </summary>
        public void StopStreaming()
        {
            this.Video.IsStreamingEnabled = false;
        }

        private void UpdateVideo()
        {
            // Thumbnails always use the low quality profile with sound off and no high quality
            // mode, whichever camera is shown.
            this.video = this.videoProvider(
                new VideoControlViewModelParameters(
                    this.camera,
                    StreamProfileQuality.Low,
                    playSound: false,
                    hasHighQualityMode: false,
                    isOutputScaled: false,
                    usePlaybackEngine: false));

            // Volume is set to zero on top of playSound: false, so the thumbnail stays silent.
            this.video.Volume = 0;
            this.video.QualityMode = H264QualityMode.ThumbnailView;
        }
    }
}
