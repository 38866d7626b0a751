/*
 * Window code-behind whose resize handler measures the content at the window's current size and
 * then uses the desired size as the minimum width and height.
 */
namespace CameraCompanion.Components.MotionDetection.Vmd2
{
    using System.Windows;

    public partial class Vmd2ConfigDialog
    {
        public Vmd2ConfigDialog()
        {
            InitializeComponent();
        }
        private void SetupResizing(object sender, RoutedEventArgs e)
        {
            Measure(new Size(ActualWidth, ActualHeight));
            MinWidth = DesiredSize.Width;
            MinHeight = DesiredSize.Height;
        }
    }
}
