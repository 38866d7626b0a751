using System.ComponentModel;
using Telvonex.UI.Mvvm;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    /// <summary>
    /// The model for a resolution.
    /// </summary>
    public interface IResolutionViewModel : ISelectable, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the resolution.
        /// </summary>
        Resolution Resolution { get; }

        /// <summary>
        /// Gets a string representing the resolution.
        /// </summary>
        string ResolutionString { get; }

        /// <summary>
        /// Gets whether this resolution is the same the as native resolution of the camera.
        /// </summary>
        bool? IsNativeResolution { get; }
    }
}
