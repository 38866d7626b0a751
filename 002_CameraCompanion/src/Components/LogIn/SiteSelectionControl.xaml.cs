/*
 * Code-behind for the site selection control, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace CameraCompanion.Components.LogIn
{
    /// <summary>
    /// Interaction logic for SiteSelectionControl.xaml
    /// </summary>
    public partial class SiteSelectionControl : UserControl
    {
        public SiteSelectionControl()
        {
            InitializeComponent();
        }
    }
}
