/*
 * Code-behind for the error dialog window; it only loads the window's XAML.
 */
using System.Windows;

namespace CameraCompanion.Components.Configuration.Cameras
{
    public partial class ConfigurationErrorDialog : Window
    {
        public ConfigurationErrorDialog()
        {
            InitializeComponent();
        }
    }
}
