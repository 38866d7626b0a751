using System.Windows;

namespace CameraCompanion.Recordings.Schedules
{
    /// <summary>
    /// The dialog that adds a recording schedule to a camera or edits one.
    /// </summary>
    internal partial class AddEditScheduleDialog : Window
    {
        public AddEditScheduleDialog()
        {
            InitializeComponent();
        }
    }
}
