using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace CameraCompanion.Components.Configuration.Sites.WorkspaceAccess
{
    public partial class EnterPasswordDialog : Window
    {
        public EnterPasswordDialog()
        {
            InitializeComponent();
        }
    }
}
