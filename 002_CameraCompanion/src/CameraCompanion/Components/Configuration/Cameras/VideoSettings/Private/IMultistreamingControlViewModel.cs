using System.ComponentModel;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    /// <summary>
    /// The model for the multistreaming selection.
    /// </summary>
    internal interface IMultistreamingControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets whether multistreaming is enabled or not.
        /// </summary>
        bool IsMultistreamingEnabled { get; set; }
        
        /// <summary>
        /// Gets or sets whether the selected high stream profile has a resolution high enough
        /// to perform multistreaming or not.
        /// </summary>
        bool IsSelectedResolutionHighEnoughForMultistream { get; set; }
    }
}
