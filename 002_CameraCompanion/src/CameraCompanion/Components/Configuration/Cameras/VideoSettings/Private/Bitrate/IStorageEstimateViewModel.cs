using System.ComponentModel;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.Bitrate
{
    /// <summary>
    /// The model for the estimated storage for one day of continuous recording.
    /// </summary>
    internal interface IStorageEstimateViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the estimated storage in kB per day.
        /// </summary>
        double EstimatedStoragePerDayInKilobytes { get; }
    }
}
