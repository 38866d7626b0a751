/*
 * Frame rate selector contract: a chosen rate, a max-rate flag, a flag for whether the control is
 * enabled, and GetFrameRate returning an int rate.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    using Telvonex.UI.Mvvm;

    internal interface IFrameRateViewModel : IViewModelBase
    {
        int SelectedFrameRate { get; set; }

        bool IsMaxFrameRate { get; set; }
        
        bool IsFrameRateControlEnabled { get; }

        int GetFrameRate();
    }
}
