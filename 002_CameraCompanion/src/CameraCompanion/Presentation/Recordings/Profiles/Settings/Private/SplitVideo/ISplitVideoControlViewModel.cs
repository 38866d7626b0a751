/*
 * Holds the high and low profile video controls and exposes each one's VideoId through its own
 * getter method.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Media.StreamingSessions;

    internal interface ISplitVideoControlViewModel : IViewModelBase
    {
        IProfileVideoControlViewModel HighProfileCameraViewModel { get; }

        IProfileVideoControlViewModel LowProfileCameraViewModel { get; }

        VideoId GetHighVideoId();

        VideoId GetLowVideoId();
    }
}
