/*
 * Code-behind of the user account dialog; it only loads its XAML.
 */
namespace CameraCompanion.SignIn.UserAccount
{
    internal partial class UserAccountDialog
    {
        public UserAccountDialog()
        {
            InitializeComponent();
        }
    }
}
