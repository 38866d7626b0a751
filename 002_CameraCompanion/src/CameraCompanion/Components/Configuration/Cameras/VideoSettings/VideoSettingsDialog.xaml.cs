/*
 * Code-behind for the video settings dialog; it only loads its XAML content.
 */
namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings
{
  public partial class VideoSettingsDialog
  {
    public VideoSettingsDialog()
    {
      InitializeComponent();
    }
  }
}
