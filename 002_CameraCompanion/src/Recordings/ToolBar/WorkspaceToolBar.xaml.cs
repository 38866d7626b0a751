/*
 * Code-behind for the workspace toolbar user control. Its constructor only calls
 * InitializeComponent, which loads the XAML; this part adds no further behaviour.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace CameraCompanion.Recordings.ToolBar
{
    /// <summary>
    /// Interaction logic for WorkspaceToolBar.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification="UserControl is not a class thats suppoted in line of code analyzer.")]
    internal partial class WorkspaceToolBar 
    {
        public WorkspaceToolBar()
        {
            InitializeComponent();
        }
    }
}
