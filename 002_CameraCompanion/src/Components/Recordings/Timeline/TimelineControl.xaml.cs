using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CameraCompanion.Recordings.Timeline.Private;

namespace CameraCompanion.Components.Recordings.Timeline
{
    /// <summary>
    /// The timeline of the recordings workspace: each camera's recordings across the day shown, the playback position,
    /// zoom and scrolling (<see cref="ZoomScrollBehavior"/>).
    /// </summary>
    public partial class TimelineControl : UserControl
    {
        public TimelineControl()
        {
            InitializeComponent();
        }

        // The timeline's click selects the camera under the mouse (ZoomScrollBehavior.PerformTimelineClick).
        private void ItemMouseEnter(object sender, MouseEventArgs e)
        {
            ((ITimelineControlItemViewModel)((FrameworkElement)sender).DataContext).IsHovered = true;
        }

        private void ItemMouseLeave(object sender, MouseEventArgs e)
        {
            ((ITimelineControlItemViewModel)((FrameworkElement)sender).DataContext).IsHovered = false;
        }
    }
}
