namespace CameraCompanion.Components.LiveView
{
    using System.Windows.Controls;

    /// <summary>
    /// This user control is used to view the video feed from the main camera and also for displaying status information for the camera
    /// </summary>
    public partial class MainCameraControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainCameraControl"/> class.
        /// </summary>
        public MainCameraControl()
        {
            // Loads the markup from the paired XAML file.
            InitializeComponent();
        }
    }
}
