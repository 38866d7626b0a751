using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    /// <summary>
    /// The view model for individual frame thumbnails.
    /// </summary>
    public interface IFrameItemViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets the navigate to frame command.
        /// </summary>
        ICommand NavigateToFrameCommand { get; }

        /// <summary>
        /// Gets the frame.
        /// </summary>
        BitmapSource Frame { get; }

        /// <summary>
        /// Gets the frame time.
        /// </summary>
        DateTime FrameTime { get; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        int Position { get; }

        /// <summary>
        /// Gets the position offset text.
        /// </summary>
        string PositionOffsetText { get; }

        /// <summary>
        /// Indicates whether this instance has loaded image.
        /// </summary>
        bool HasImageFrame { get; }

        /// <summary>
        /// Gets the time text of the form HH:MM:SS.
        /// </summary>
        string TimeText { get; }

        /// <summary>
        /// Gets the tool tip text for the thumbnail item.
        /// </summary>
        string ToolTipText { get; }
    }
}
