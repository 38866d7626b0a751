/*
 * Holds the VideoControl currently being mirrored, kept in the base view model's property store.
 * Null means nothing is mirrored.
 */
using Telvonex.Core.DependencyInjection;
using Telvonex.UI.Mvvm;
using CameraCompanion.Media.Video;

namespace CameraCompanion.LiveView.Mirroring.Private
{
    [SingleInstance]
    internal class VideoMirrorControlViewModel : ViewModelBase
    {
        public VideoControl VideoControlMirror
        {
            get => Get<VideoControl>();

            set => Set(value);
        }
    }
}
