using System.Windows;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    /// <summary>
    /// The dialog that sets where a camera detects motion (VMD 1 windows, VMD 2 and VMD 3 areas) over its live video.
    /// </summary>
    internal partial class VmdDialog : Window
    {
        public VmdDialog()
        {
            InitializeComponent();
        }
    }
}
