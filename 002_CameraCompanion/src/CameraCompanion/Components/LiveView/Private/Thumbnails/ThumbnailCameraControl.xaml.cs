/*
 * Code-behind for the thumbnail camera view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace CameraCompanion.Components.LiveView.Private.Thumbnails
{
    internal partial class ThumbnailCameraControl : UserControl
    {
        public ThumbnailCameraControl()
        {
            InitializeComponent();
        }
    }
}
