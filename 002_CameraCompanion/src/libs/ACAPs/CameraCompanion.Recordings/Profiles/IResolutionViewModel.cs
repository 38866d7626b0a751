using System.ComponentModel;

using Telvonex.UI.Mvvm;

using CameraCompanion.Media.StreamProfiles.Resolutions;

// ReSharper disable once CheckNamespace

namespace CameraCompanion.Recordings.Profiles;

/// <summary>
/// Selectable wrapper around one Resolution.
/// </summary>
internal interface IResolutionViewModel : ISelectable, INotifyPropertyChanged
{
    Resolution Resolution { get; }
    /// <summary>
    /// Text form of Resolution for display in selection lists.
    /// </summary>
    string ResolutionString { get; }

    /// <summary>
    /// Gets a value indicating whether this resolution is the native resolution of the camera, <c>null</c> if it couldn't be determined.
    /// </summary>
    bool? IsNativeResolution { get; }
}
