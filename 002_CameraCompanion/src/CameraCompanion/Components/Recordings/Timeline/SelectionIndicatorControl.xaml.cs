/*
 * Code-behind for the selection indicator control; it only loads the XAML markup.
 */
using System.Windows.Controls;

namespace CameraCompanion.Components.Recordings.Timeline
{
    /// <summary>
    /// Interaction logic for SelectionIndicatorControl.xaml
    /// </summary>
    public partial class SelectionIndicatorControl : UserControl
    {
        public SelectionIndicatorControl()
        {
            InitializeComponent();
        }
    }
}
