using System.ComponentModel;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.Bitrate
{
    /// <summary>
    /// The model for the bitrate control.
    /// </summary>
    internal interface IBitrateViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the bitrate.
        /// </summary>
        double Bitrate { get; }
    }
}
