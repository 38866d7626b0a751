/*
 * One camera shown in the full screen sequence. The constructor builds its video control through
 * the given provider, marked for full screen and sequence with PTZ off, mutes it, and starts it
 * with the stored stretch setting. Streaming only begins when StartStreaming is called.
 */
using System;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    /// <summary>
    /// A camera of the full screen sequence: its video (muted: the sequence shows several cameras in turn), stretched as
    /// the stretch setting says unless its format is a corridor or a panorama, and the commands of its context menu.
    /// </summary>
    internal class SequenceItemControlViewModel : ViewModelBase, ISequenceItemControlViewModel
    {
        /// <summary>
        /// Tells whether a resolution is a corridor or panorama format, which is never stretched.
        /// </summary>
        private readonly IResolutionFormatLookup resolutionFormat;

        public SequenceItemControlViewModel(SequenceItemParameters parameters,
            Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider,
            IVideoStretchSetting videoStretchSetting,
            IResolutionFormatLookup resolutionFormat)
        {
            this.resolutionFormat = resolutionFormat;
            Camera = parameters.Camera;
            Commands = parameters.Commands;

            // The video control must exist before IsStretchingVideo is set below, because its
            // setter writes to the control.
            VideoControlViewModel = videoControlProvider(new VideoControlViewModelParameters(
                parameters.Camera, parameters.Quality, hasPtzSupport: false, isInSplit: false, isInFullScreen: true, isInSequence: true));
            // Volume zero keeps the sequence silent.
            VideoControlViewModel.Volume = 0;
            IsStretchingVideo = videoStretchSetting.Value;
        }

        public Camera Camera { get; private set; }

        public CameraId CameraId => Camera.Id;

        public SequenceWindowCommands Commands { get; private set; }

        public IMainVideoControlViewModel VideoControlViewModel { get; private set; }

        public bool IsStretchingVideo
        {
            get => Get<bool>();
            set
            {
                // The video stretches only when asked and its resolution is neither corridor nor
                // panorama. The requested value is still stored, so the getter reports what was
                // asked, not what the video does.
                VideoControlViewModel.IsStretchingVideo = !resolutionFormat.IsCorridorOrPanorama(VideoControlViewModel.Resolution) && value;
                Set(value);
            }
        }

        public bool IsContextMenuOpen
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Streaming starts only on this call, never in the constructor.
        /// </summary>
        public void StartStreaming()
        {
            VideoControlViewModel.IsStreamingEnabled = true;
        }
    }
}
