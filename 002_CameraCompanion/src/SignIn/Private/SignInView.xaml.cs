/*
 * Code-behind of the sign-in view; it only loads its XAML.
 */
namespace CameraCompanion.SignIn.Private
{
    internal partial class SignInView
    {
        public SignInView()
        {
            InitializeComponent();
        }
    }
}
