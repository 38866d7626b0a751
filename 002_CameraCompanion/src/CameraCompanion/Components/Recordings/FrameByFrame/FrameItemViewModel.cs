/*
 * View model for one thumbnail in the frame-by-frame strip. Its texts compare the item's fixed
 * Position with the owner's current position, read through a callback each time a getter runs, so
 * they can change after the current frame moves. Its command asks the owner to navigate to this
 * frame.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    public class FrameItemViewModel : ViewModelBase, IFrameItemViewModel
    {
        #region ** Private Fields **

        private readonly Func<int> getCurrentPosition;
        private readonly Action<int> navigateToFrameAction;
        private readonly string timeFormat;

        #endregion

        #region ** Constructor **

        public FrameItemViewModel(FrameItemParameters parameters)
        {
            Parameter.RequiresNotNull(parameters, "parameters");
            Frame = parameters.Frame;
            FrameTime = parameters.FrameTime;
            timeFormat = parameters.TimeFormat;
            Position = parameters.Position;
            navigateToFrameAction = parameters.NavigateToFrameAction;
            getCurrentPosition = parameters.GetCurrentPosition;
            NavigateToFrameCommand = new RelayCommand(NavigateToFrame);
        }

        #endregion

        #region ** IFrameItemViewModel implementation **

        public ICommand NavigateToFrameCommand { get; private set; }
        public BitmapSource Frame { get; protected set; }
        public DateTime FrameTime { get; private set; }
        public int Position { get; private set; }
        
        public string PositionOffsetText
        {
            get
            {
                // The offset is computed fresh on every read. For example, Position 7 with current
                // 5 gives 2, and Position 4 with current 5 gives -1.
                int offset = Position - getCurrentPosition();

                if (offset > 0)
                {
                    // Positive offsets get an explicit "+" because only negative numbers carry a
                    // sign on their own. Exactly 1 uses the singular resource, so 2 becomes "+2"
                    // with the plural.
                    return offset == 1 ? Resources.FrameByFrame_Frame.FormatUI("+" + offset) : Resources.FrameByFrame_Frames.FormatUI("+" + offset);
                }
                // Zero falls through to here and uses the plural resource with 0. Minus one uses
                // the singular.
                return offset == -1 ? Resources.FrameByFrame_Frame.FormatUI(offset) : Resources.FrameByFrame_Frames.FormatUI(offset);
            }
        }

        public bool HasImageFrame
        {
            get { return Frame != null; }
        }

        public string TimeText
        {
            // A null timeFormat makes DateTime.ToString use its general format.
            get { return FrameTime.ToLocalTime().ToString(timeFormat, CultureInfo.CurrentCulture); }
        }

        public string ToolTipText
        {
            get
            {
                int offset = Position - getCurrentPosition();

                if (offset > 0)
                {
                    return string.Format(CultureInfo.CurrentCulture, offset == 1 ? Resources.FrameItem_ToolTipOneForward : Resources.FrameItem_ToolTipForward, offset);
                }
                // An offset of zero, the current frame, gets no tooltip. Backward counts are shown
                // as positive, so Position 2 with current 5 uses the back resource with 3.
                return offset < 0 ? string.Format(CultureInfo.CurrentCulture, offset == -1 ? Resources.FrameItem_ToolTipOneBack : Resources.FrameItem_ToolTipBack, Math.Abs(offset)) : string.Empty;
            }
        }

        #endregion

        #region ** Private Methods **

        private void NavigateToFrame()
        {
            // Items without an image ignore the command, so empty slots cannot be navigated to.
            if (HasImageFrame)
            {
                navigateToFrameAction(Position);
            }
        }

        #endregion
    }
}
