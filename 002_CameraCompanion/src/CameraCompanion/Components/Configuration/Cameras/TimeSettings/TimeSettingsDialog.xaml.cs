/*
 * Code-behind for a dialog window whose constructor only loads the content defined in its XAML.
 */
using System.Windows;

namespace CameraCompanion.Components.Configuration.Cameras.TimeSettings
{
    /// <summary>
    /// Interaction logic for TimeSettingsDialog.xaml
    /// </summary>
    public partial class TimeSettingsDialog : Window
    {
        public TimeSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
