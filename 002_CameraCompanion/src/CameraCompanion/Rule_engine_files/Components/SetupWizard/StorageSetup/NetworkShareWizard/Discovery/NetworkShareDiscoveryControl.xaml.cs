/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Discovery
{
    using System.Windows.Controls;

    public partial class NetworkShareDiscoveryControl : UserControl
    {
        public NetworkShareDiscoveryControl()
        {
            InitializeComponent();
        }
    }
}
