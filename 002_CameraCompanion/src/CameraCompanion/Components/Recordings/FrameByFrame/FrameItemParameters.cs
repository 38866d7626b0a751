/*
 * Immutable bundle of constructor inputs for one frame item view model. It carries the frame's
 * index, its timestamp, an optional image and time format, and two callbacks into the owning list:
 * one to jump to a frame index and one to read the current index.
 */
using System;
using System.Windows.Media.Imaging;
using Telvonex.Core.Contracts;
using Telvonex.Dewarp;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    public class FrameItemParameters
    {
        public FrameItemParameters(int position, DateTime frameTime, Action<int> navigateToFrameAction, Func<int> getCurrentPosition,
                                   BitmapSource frame = null, string timeFormat = null)
        {
            // Negative positions are rejected, and both callbacks must be non-null. The image and
            // the format may be null.
            Parameter.Requires(position >= 0, "position");
            Parameter.RequiresNotNull(navigateToFrameAction, "navigateToFrameAction");
            Parameter.RequiresNotNull(getCurrentPosition, "getCurrentPosition");
            Position = position;
            FrameTime = frameTime;
            TimeFormat = timeFormat;
            NavigateToFrameAction = navigateToFrameAction;
            GetCurrentPosition = getCurrentPosition;
            Frame = frame;
        }

        public int Position { get; private set; }
        public BitmapSource Frame { get; private set; }
        public DateTime FrameTime { get; private set; }
        public string TimeFormat { get; private set; }
        public Action<int> NavigateToFrameAction { get; private set; }
        public Func<int> GetCurrentPosition { get; private set; }
    }
}
