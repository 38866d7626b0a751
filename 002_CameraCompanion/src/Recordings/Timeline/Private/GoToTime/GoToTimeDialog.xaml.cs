using System.Windows;

namespace CameraCompanion.Recordings.Timeline.Private.GoToTime
{
    /// <summary>
    /// The dialog that moves the playback to a time of the day shown.
    /// </summary>
    internal partial class GoToTimeDialog : Window
    {
        public GoToTimeDialog()
        {
            InitializeComponent();
        }
    }
}
