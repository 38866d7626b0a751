/*
 * Code-behind for the add-cameras window; InitializeComponent loads its XAML-defined content.
 */
namespace CameraCompanion.Components.Configuration.Cameras.AddCameraWizard
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    public partial class AddCamerasDialog : Window
    {
        public AddCamerasDialog()
        {
            InitializeComponent();
        }
    }
}
