using System.Windows.Controls;

namespace CameraCompanion.Recordings.Schedules
{
    /// <summary>
    /// Control for creating recording schedules
    /// </summary>
    internal partial class ScheduleControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; the constructor holds no other logic.
        /// </summary>
        public ScheduleControl()
        {
            InitializeComponent();
        }
    }
}
