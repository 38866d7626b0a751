/*
 * Two settable flags: whether multistreaming is on, and whether the chosen resolution is high
 * enough to allow it.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using Telvonex.UI.Mvvm;

    internal interface IMultistreamingControlViewModel : IViewModelBase
    {
        bool IsMultistreamingEnabled { get; set; }
        bool IsSelectedResolutionHighEnoughForMultistream { get; set; }
    }
}
