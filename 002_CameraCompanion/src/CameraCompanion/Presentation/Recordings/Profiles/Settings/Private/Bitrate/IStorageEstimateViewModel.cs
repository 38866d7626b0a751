/*
 * Read-only estimate of the storage used per day, in kilobytes.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    using Telvonex.UI.Mvvm;

    internal interface IStorageEstimateViewModel : IViewModelBase
    {
        double EstimatedStoragePerDayInKilobytes { get; }
    }
}
