using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    public partial class AdminAccountDialog
    {
        public AdminAccountDialog()
        {
            InitializeComponent();
        }
    }
}
