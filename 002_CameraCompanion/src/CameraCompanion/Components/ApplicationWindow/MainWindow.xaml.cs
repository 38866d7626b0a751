/*
 * Code-behind for the main window: on load it clears Topmost and switches to right-to-left layout
 * when the current UI culture reads right to left.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.ApplicationWindow
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Topmost = false;

            // The culture is checked once per load; a later culture change does not flip the
            // layout here.
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
        }
    }
}
