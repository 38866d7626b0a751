/*
 * Code-behind for the motion selection view; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace CameraCompanion.Recordings.Profiles.MotionSelection
{
    internal partial class MotionSelectionControl : UserControl
    {
        public MotionSelectionControl()
        {
            InitializeComponent();
        }
    }
}
