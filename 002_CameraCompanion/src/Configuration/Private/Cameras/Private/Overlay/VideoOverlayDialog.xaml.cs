using System.Windows;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Overlay
{
    /// <summary>
    /// The video overlay dialog: the text and date/time a camera shows over its video.
    /// </summary>
    internal partial class VideoOverlayDialog : Window
    {
        public VideoOverlayDialog()
        {
            InitializeComponent();
        }
    }
}
