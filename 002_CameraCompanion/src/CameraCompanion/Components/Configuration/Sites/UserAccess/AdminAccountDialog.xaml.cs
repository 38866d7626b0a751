/*
 * Code-behind for the administrator account dialog: it loads the XAML layout and copies each of
 * the three password boxes into the matching property of the IAdminAccountDialogViewModel held as
 * DataContext whenever that box changes. DataContext must already implement that interface when
 * typing starts, or the cast throws.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CameraCompanion.Sites.Access.User.Private;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public partial class AdminAccountDialog
    {
        public AdminAccountDialog()
        {
            InitializeComponent();
        }

        // A password box's password cannot be bound: it is handed to the view model as it is typed.
        private void OnCurrentPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IAdminAccountDialogViewModel)DataContext).CurrentPassword = CurrentPasswordBox.Password;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IAdminAccountDialogViewModel)DataContext).Password = PasswordBox.Password;
        }

        /// <summary>
        /// The confirmation is pushed on its own so the view model can check it against Password.
        /// </summary>
        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IAdminAccountDialogViewModel)DataContext).ConfirmPassword = ConfirmPasswordBox.Password;
        }
    }
}
