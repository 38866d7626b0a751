/*
 * Code-behind for the frame-by-frame dialog window; it only loads the XAML markup and has no logic
 * of its own.
 */
using CameraCompanion.Recordings.Timeline;
using CameraCompanion.Controls;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    /// <summary>
    /// Interaction logic for FrameByFrameDialog.xaml
    /// </summary>
    public partial class FrameByFrameDialog
    {
        public FrameByFrameDialog()
        {
            InitializeComponent();
        }
    }
}
