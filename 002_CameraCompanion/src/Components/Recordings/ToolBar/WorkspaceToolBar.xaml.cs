/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Telvonex.UI.Views;

namespace CameraCompanion.Components.Recordings.ToolBar
{
    /// <summary>
    /// WorkspaceToolBar.xaml
    /// </summary>
    public partial class WorkspaceToolBar : UserControl
    {
        public WorkspaceToolBar()
        {
            this.InitializeComponent();
        }
    }
}
