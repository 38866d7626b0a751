/*
 * Code-behind for the create-site page. On load it puts keyboard focus in the site name box with
 * its text selected. It pushes each password box's text into the view model on every change,
 * because PasswordBox.Password cannot be data-bound.
 */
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

        /// <summary>
        /// The DataContext must implement ICreateSiteControlViewModel; otherwise this cast throws
        /// on the first keystroke.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ICreateSiteControlViewModel)DataContext).Password = PasswordBox.Password;
        }

        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ICreateSiteControlViewModel)DataContext).ConfirmPassword = ConfirmPasswordBox.Password;
        }
    }
}
