using System.Windows.Controls;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
  /// <summary>
  /// Interaction logic for ProfileSelectionControl.xaml
  /// </summary>
  public partial class ProfileSelectionControl
  {
    /// <summary>
    /// Creates a new instance of the <see cref="ProfileSelectionControl"/> class.
    /// </summary>
    public ProfileSelectionControl()
    {
      // Builds the elements declared in the XAML; no view model is created here.
      InitializeComponent();
    }
  }
}
