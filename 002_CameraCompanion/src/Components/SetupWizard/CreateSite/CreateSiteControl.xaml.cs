using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.CreateSite
{
    public partial class CreateSiteControl
    {
        public CreateSiteControl()
        {
            InitializeComponent();
        }

        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(SiteNameTextBox);
            SiteNameTextBox.SelectAll();
        }
    }
}
