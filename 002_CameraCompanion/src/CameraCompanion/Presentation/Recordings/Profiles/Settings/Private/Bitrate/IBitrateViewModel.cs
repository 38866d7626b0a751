/*
 * Bindable view model exposing a read-only bitrate value.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    using Telvonex.UI.Mvvm;

    internal interface IBitrateViewModel : IViewModelBase
    {
        double Bitrate { get; }
    }
}
