using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CameraCompanion.Sites.Access.User.Private;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public partial class AccountDialog
    {
        public AccountDialog()
        {
            InitializeComponent();
        }

        // A password box's password cannot be bound: it is handed to the view model as it is typed.
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IAccountDialogViewModel)DataContext).Password = passwordBox.Password;
        }

        /// <summary>
        /// Same hand-off for the confirmation box; the view model's equality rule compares it with
        /// Password.
        /// </summary>
        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IAccountDialogViewModel)DataContext).ConfirmPassword = confirmPasswordBox.Password;
        }
    }
}
