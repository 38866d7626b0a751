using System.ComponentModel;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.FrameRates
{
    /// <summary>
    /// The model for a high or low frame rate.
    /// </summary>
    internal interface IFrameRateViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the selected frame rate.
        /// </summary>
        int SelectedFrameRate { get; set; }

        /// <summary>
        /// Gets or sets whether this frame rate is set to be the maximum frame rate.
        /// </summary>
        bool IsMaxFrameRate { get; set; }

        /// <summary>
        /// Gets the bool if the field is enabled.
        /// </summary>
        bool IsFrameRateControlEnabled { get; }

        /// <summary>
        /// Gets the frame rate.
        /// </summary>
        /// <returns>The framerate.</returns>
        int GetFrameRate();
    }
}
