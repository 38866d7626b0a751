using System.Windows;
using System.Windows.Controls;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay
{
    /// <summary>
    /// The VMD 1 include and exclude windows drawn over the video; its size is the overlay's, to which the windows scale.
    /// </summary>
    internal partial class RectangleOverlayControl : UserControl
    {
        public RectangleOverlayControl()
        {
            InitializeComponent();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var viewModel = DataContext as RectangleOverlayControlViewModel;
            if (viewModel != null)
            {
                viewModel.Width = e.NewSize.Width;
                viewModel.Height = e.NewSize.Height;
            }
        }
    }
}
