/*
 * Code-behind for the ready-to-install page; it only loads the content defined in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Components.SetupWizard.ReadyToInstall
{
    public partial class ReadyToInstallControl : UserControl
    {
        public ReadyToInstallControl()
        {
            InitializeComponent();
        }
    }
}
