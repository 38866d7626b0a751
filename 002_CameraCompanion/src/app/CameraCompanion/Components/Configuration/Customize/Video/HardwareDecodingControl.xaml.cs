/*
 * Code-behind for a user control whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace CameraCompanion.Components.Configuration.Customize.Video {
  public partial class HardwareDecodingControl : UserControl {
    public HardwareDecodingControl() {
      InitializeComponent();
    }
  }
}
