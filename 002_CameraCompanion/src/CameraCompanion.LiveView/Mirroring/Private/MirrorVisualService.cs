/*
 * Sends the video control to mirror into the shared mirror view model's VideoControlMirror
 * property, and null clears it. The view model is injected through the constructor.
 */
using Telvonex.Core.DependencyInjection;
using CameraCompanion.Media.Video;

namespace CameraCompanion.LiveView.Mirroring.Private
{
    [SingleInstance]
    internal class MirrorVisualService : IMirrorVisualService
    {
        private readonly VideoMirrorControlViewModel videoMirrorControlViewModel;

        public MirrorVisualService(VideoMirrorControlViewModel videoMirrorControlViewModel)
        {
            this.videoMirrorControlViewModel = videoMirrorControlViewModel;
        }

        public void SetVideoControlToMirror(VideoControl newVideoControlToMirror)
        {
            videoMirrorControlViewModel.VideoControlMirror = newVideoControlToMirror;
        }
    }
}
