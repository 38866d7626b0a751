using System.Windows;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard
{
    /// <summary>
    /// The network share wizard: its current page, with Back, Next and Cancel.
    /// </summary>
    public partial class AddNetworkShareWizardDialog : Window
    {
        public AddNetworkShareWizardDialog()
        {
            InitializeComponent();
        }
    }
}
