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

        /// <summary>
        /// A mouse move shows the mouse cursor again, which the view model hides after a while without one.
        /// </summary>
        private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var viewModel = DataContext as Private.IFullScreenWindowViewModel;
            if (viewModel != null)
            {
                viewModel.MouseMoveCommand.Execute(e);
            }
        }
    }
}
