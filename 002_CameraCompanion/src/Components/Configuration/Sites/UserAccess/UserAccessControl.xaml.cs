/*
 * Code-behind for the user access view; its constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public partial class UserAccessControl : UserControl
    {
        public UserAccessControl()
        {
            InitializeComponent();
        }
    }
}
