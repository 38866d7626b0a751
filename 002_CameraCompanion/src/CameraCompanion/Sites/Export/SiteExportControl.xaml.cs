/*
 * Code-behind for a WPF user control whose only logic is loading its XAML-defined layout.
 */
namespace CameraCompanion.Sites.Export
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SiteExportControl.xaml
    /// </summary>
    internal partial class SiteExportControl : UserControl
    {
        public SiteExportControl()
        {
            // Builds the control's content from its markup; without this call the control would
            // show nothing.
            this.InitializeComponent();
        }
    }
}
