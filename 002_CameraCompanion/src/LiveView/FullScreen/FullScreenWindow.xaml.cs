namespace CameraCompanion.LiveView.FullScreen
{
    using System.Windows;

    /// <summary>
    /// The full screen window of the live view; it shows its view model's content (split or sequence).
    /// </summary>
    public partial class FullScreenWindow : Window
    {
        public FullScreenWindow()
        {
            this.InitializeComponent();
        }
    }
}
