/*
 * Video control contract for a single profile: it adds the identifier of the video it shows and an
 * async change to a new resolution and frame rate.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Media.Video;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using CameraCompanion.Media.StreamingSessions;
    using System.Threading.Tasks;

    internal interface IProfileVideoControlViewModel : IVideoControlViewModel
    {
        VideoId VideoId { get; }

        Task ChangeProfileAsync(Resolution newResolution, int newFrameRate);
    }
}
