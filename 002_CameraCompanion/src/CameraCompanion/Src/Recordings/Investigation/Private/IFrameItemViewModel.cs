/*
 * One frame item in the frame-by-frame view: its bitmap, time and position, display texts for
 * offset, time and tooltip, and whether an image exists. It also offers a command to navigate to
 * that frame.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Recordings.Investigation.Private
{
    internal interface IFrameItemViewModel : IViewModelBase
    {
        ICommand NavigateToFrameCommand { get; }

        BitmapSource Frame { get; }

        DateTime FrameTime { get; }

        int Position { get; }

        string PositionOffsetText { get; }

        string TimeText { get; }
        bool HasImageFrame { get; }

        string ToolTipText { get; }
    }
}
