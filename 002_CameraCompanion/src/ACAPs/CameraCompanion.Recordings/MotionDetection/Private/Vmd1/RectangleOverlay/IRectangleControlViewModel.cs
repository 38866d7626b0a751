/*
 * View model for one rectangle drawn over the video. It has bindable position and size, a
 * read-only Geometry and a visibility, and a Scale method that takes separate width and height
 * factors.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using Telvonex.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay;

internal interface IRectangleControlViewModel : IViewModelBase, INotifyPropertyChanged
{
    double Height { get; set; }
    double Width { get; set; }
    double Top { get; set; }
    double Left { get; set; }
    Geometry Geometry { get; }
    Visibility RectangleVisibility { get; set; }

    void Scale(
        double widthScale,
        double heightScale
    );
}
