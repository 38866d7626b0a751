using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Components.Recordings.Timeline
{
    /// <summary>
    /// Interaction logic for ExportSelectionControl.xaml
    /// </summary>
    public partial class ExportSelectionControl : UserControl
    {
        public ExportSelectionControl()
        {
            InitializeComponent();
        }

        // This geniousness is needed to prevent ScrollViewer going crazy when moving thumb controls!!
        void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops it bubbling up to the enclosing ScrollViewer,
            // which would otherwise scroll to the moved element.
            e.Handled = true;
        }
    }
}
