/*
 * Pushes each change of the password box into the dialog's view model, since PasswordBox.Password
 * is not a dependency property and cannot be bound.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CameraCompanion.Sites.Access.Workspace;

namespace CameraCompanion.Components.Configuration.Sites.WorkspaceAccess
{
    public partial class EnterPasswordDialog : Window
    {
        public EnterPasswordDialog()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IEnterPasswordDialogViewModel)DataContext).EnteredPassword = PasswordBox.Password;
        }
    }
}
