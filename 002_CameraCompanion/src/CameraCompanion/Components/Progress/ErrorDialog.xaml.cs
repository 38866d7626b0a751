/*
 * Code-behind for the camera error dialog; it only loads its layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows; 

namespace CameraCompanion.Components.Progress
{
    public partial class ErrorDialog
    {
        public ErrorDialog()
        {
            InitializeComponent();
        }
    }
}
