/*
 * Full-screen window view model that shows the split video view. It turns streaming on for both
 * the high and low views when the window loads, turns it off when OK is handled, and turns it back
 * on after the system resumes from sleep. It starts in the normal window state, and the base class
 * maximizes it on load.
 */
namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
  using CameraCompanion.Components.LiveView;
  using CameraCompanion.Components.LiveView.FullScreen;
  using CameraCompanion.Properties;

  using Microsoft.Win32;

  using System.Diagnostics.CodeAnalysis;
  using Telvonex.UI.Mvvm;
  using System.Windows;

  internal class SplitVideoFullScreenWindowViewModel : FullScreenWindowViewModelBase
  {
    private readonly ISplitVideoControlViewModel splitVideoControlViewModel;

    public SplitVideoFullScreenWindowViewModel(IMouseCursorHandler mouseCursorHandler,
                                               IPowerModeService powerModeService,
                                               ISplitVideoControlViewModel splitVideoControlViewModel)
      : base(mouseCursorHandler, powerModeService)
    {
      this.splitVideoControlViewModel = splitVideoControlViewModel;
      this.WindowState = WindowState.Normal;
    }

    public override IViewModelBase CurrentContent
    {
      get { return this.splitVideoControlViewModel; }
    }

    public override string FullScreenText
    {
      get { return Resources.SplitVideoFullScreenWindowViewModel_FullScreenText; }
    }

    public override void OnLoaded()
    {
      base.OnLoaded();
      // The base call runs first, so the window is maximized and the power mode handler is
      // subscribed before streaming starts.
      StartStreaming();
    }

    protected override bool OnOk()
    {
      StopStreaming();
      // Streaming is stopped before the base class handles OK.
      return base.OnOk();
    }

    protected override void OnPowerModeChanged(object sender, PowerModeChangedEventArgs eventArgs)
    {
      base.OnPowerModeChanged(sender, eventArgs);

      // Only Resume restarts streaming; other modes get only the base class logging.
      if (eventArgs.Mode == PowerModes.Resume)
      {
        StartStreaming();
      }
    }

    private void StartStreaming()
    {
      this.splitVideoControlViewModel.HighProfileCameraViewModel.IsStreamingEnabled = true;
      this.splitVideoControlViewModel.LowProfileCameraViewModel.IsStreamingEnabled = true;
    }

    private void StopStreaming()
    {
      this.splitVideoControlViewModel.HighProfileCameraViewModel.IsStreamingEnabled = false;
      this.splitVideoControlViewModel.LowProfileCameraViewModel.IsStreamingEnabled = false;
    }
  }
}
