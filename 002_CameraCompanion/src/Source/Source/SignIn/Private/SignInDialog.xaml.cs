/*
 * Code-behind for the modal sign-in dialog; it only loads the content defined in XAML.
 */
using System.Windows;
using Telvonex.Core.Logging;

namespace CameraCompanion.SignIn.Private
{
    internal partial class SignInDialog
    {
        public SignInDialog()
        {
            InitializeComponent();
        }
    }
}
