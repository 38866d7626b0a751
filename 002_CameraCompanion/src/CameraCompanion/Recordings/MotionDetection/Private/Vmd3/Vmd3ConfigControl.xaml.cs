/*
 * Code-behind for the VMD3 configuration view; its constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    /// <summary>
    /// Interaction logic for Vmd3ConfigControl.xaml
    /// </summary>
    internal partial class Vmd3ConfigControl : UserControl
    {
        public Vmd3ConfigControl()
        {
            InitializeComponent();
        }
    }
}
