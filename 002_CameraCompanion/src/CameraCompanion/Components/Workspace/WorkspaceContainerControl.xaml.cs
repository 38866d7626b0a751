/*
 * Code-behind for the workspace container view; it only loads the markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Components.Workspace
{
    /// <summary>
    /// Interaction logic for WorkspaceContainerControl.xaml
    /// </summary>
    public partial class WorkspaceContainerControl : UserControl
    {
        public WorkspaceContainerControl()
        {
            this.InitializeComponent();
        }


    }

      
}
