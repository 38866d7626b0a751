/*
 * Holds an include-area and an exclude-area rectangle view model inside an overlay with read-only
 * height and width. UpdateMotionDetectionWindows refreshes them from a Vmd1Configuration.
 */
using System.ComponentModel;

using Telvonex.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay;

internal interface IRectangleOverlayControlViewModel : IViewModelBase, INotifyPropertyChanged
{
    IRectangleControlViewModel IncludeAreaViewModel { get; }
    IRectangleControlViewModel ExcludeAreaViewModel { get; }
    double Height { get; }
    double Width { get; }

    void UpdateMotionDetectionWindows(
        Vmd1Configuration settings
    );
}
