namespace CameraCompanion.Components.ApplicationWindow
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A help button that opens the help menu.
    /// </summary>
    public partial class HelpButtonControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpButtonControl"/> class.
        /// </summary>
        public HelpButtonControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Performs OnArrowButtonClicked event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event a rguments.</param>
        private void OnArrowButtonClicked(object sender, RoutedEventArgs e)
        {
            // The placement target has to be set before IsOpen, so the menu opens positioned
            // against the help button.
            this.HelpContextMenu.PlacementTarget = this.HelpButton;
            this.HelpContextMenu.IsOpen = true;
        }
    }
}
