using System.Windows;

namespace CameraCompanion.Recordings.Export.DigitalSignature
{
    /// <summary>
    /// The dialog that asks, before an export, whether to sign the exported files and with which password.
    /// </summary>
    public partial class DigitalSignatureDialog
    {
        public DigitalSignatureDialog()
        {
            InitializeComponent();
        }

        // A password box's password cannot be bound: it is handed to the view model as it is typed.
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IDigitalSignatureDialogViewModel)DataContext).Password = PasswordBox.Password;
        }

        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IDigitalSignatureDialogViewModel)DataContext).ConfirmPassword = ConfirmPasswordBox.Password;
        }
    }
}
