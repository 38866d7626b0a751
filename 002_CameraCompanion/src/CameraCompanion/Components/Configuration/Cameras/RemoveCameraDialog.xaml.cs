using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// Exposes the RemoveCameraDialog class.
    /// </summary>
    public partial class RemoveCameraDialog
    {
        /// <summary>
        /// Creates a new instance of the <see cref="RemoveCameraDialog"/> class.
        /// </summary>
        public RemoveCameraDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so each change is
        /// copied into the view model here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IRemoveCameraDialogViewModel)DataContext).Password = PasswordBox.Password;
        }
    }
}
