/*
 * Code-behind for the split video user control; it only loads its XAML-defined content through
 * InitializeComponent.
 */
namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Controls;

  internal partial class SplitVideoControl : UserControl
  {
    public SplitVideoControl()
    {
      InitializeComponent();
    }
  }
}
