/*
 * Code-behind for the get-started view; its constructor only loads the XAML-defined content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.LogIn
{
    public partial class GetStartedControl : UserControl
    {
        public GetStartedControl()
        {
            InitializeComponent();
        }
    }
}
