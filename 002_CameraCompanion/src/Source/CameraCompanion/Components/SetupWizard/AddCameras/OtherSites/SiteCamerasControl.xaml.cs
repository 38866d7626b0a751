/*
 * Code-behind for a WPF list control. It swallows mouse-down events so they stop here, keeps the
 * selected item (or the first item when nothing is selected) scrolled into view, and scrolls to
 * the top on load. It also selects a clicked row unless the click lands on that row's check box.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows; // was CameraCompanion.UIResources.Extensions: TryFindChild is System.Windows.VisualTreeHelperExtensions (003_Common)

namespace CameraCompanion.Components.SetupWizard.AddCameras.OtherSites
{
    /// <summary>
    /// Interaction logic for SiteCamerasControl.xaml
    /// </summary>
    public partial class SiteCamerasControl
    {
        public SiteCamerasControl()
        {
            InitializeComponent();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Eat the event to prevent propagation.
            e.Handled = true;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (List.Items.Count == 0)
            {
                return;
            }

            // With no selection this falls back to item 0, and the empty-list check above keeps
            // GetItemAt(0) from failing.
            List.ScrollIntoView(List.SelectedItem ?? List.Items.GetItemAt(0));
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var scrollViewer = List.TryFindChild<ScrollViewer>();
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }

        /// <summary>
        /// This runs in the tunneling preview phase, before the item handles the click. A click
        /// over the check box leaves the row unselected, so toggling the box does not also select
        /// the row.
        /// </summary>
        private void ListViewItem_HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var lvi = (ListViewItem)sender;

            var isOverCheckbox =
                lvi
                    .TryFindChild<CheckBox>()
                    .IsMouseOver;

            if (!isOverCheckbox)
            {
                lvi.IsSelected = true;
            }
        }
    }
}
