/*
 * Base view model for full-screen windows. On load it maximizes the window, subscribes to system
 * power mode and render tier changes, starts the cursor hide timer and asks the power service to
 * prevent sleep; on unload it reverses those steps. Derived classes supply the content and caption
 * text and may override the two event handlers, which here only log. Mouse moves reach
 * ShowMouseCursor through MouseMoveCommand, which shows the cursor again only when the pointer
 * position has changed.
 */
namespace CameraCompanion.Components.LiveView.FullScreen
{
  using System;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Media;
  using Telvonex.Core.Logging;
  using Telvonex.UI.Mvvm;
  using Microsoft.Win32;

  public abstract class FullScreenWindowViewModelBase : DialogViewModelBase, IFullScreenWindowViewModel
  {
    private readonly IMouseCursorHandler mouseCursorHandler; 
    private readonly IPowerModeService powerModeService;

    private readonly ICommand mouseMoveCommand;

    /// <summary>
    /// Position from the previous mouse event, relative to the view element; it starts at the
    /// default point (0, 0).
    /// </summary>
    private Point lastMousePosition;

    protected FullScreenWindowViewModelBase(IMouseCursorHandler mouseCursorHandler, IPowerModeService powerModeService)
    {
      this.mouseCursorHandler = mouseCursorHandler;
      this.powerModeService = powerModeService;

      // An argument that is not a MouseEventArgs becomes null, and ShowMouseCursor ignores it.
      this.mouseMoveCommand = new RelayCommand(e => ShowMouseCursor(e as MouseEventArgs));
    }

    public abstract IViewModelBase CurrentContent { get; }

    public ICommand MouseMoveCommand
    {
      get { return this.mouseMoveCommand; }
    }

    public WindowState WindowState
    {
      get { return Get<WindowState>(); }
      set { Set(value); }
    }

    public abstract string FullScreenText { get; }

    public override void OnLoaded()
    {
      base.OnLoaded();
      WindowState = WindowState.Maximized;

      // The static system events keep a reference to these handlers, so the matching removals in
      // OnUnloaded are needed to release them.
      SystemEvents.PowerModeChanged += OnPowerModeChanged;
      RenderCapability.TierChanged += OnRenderCapabilityTierChanged;

      this.mouseCursorHandler.StartHideCursorTimer();
      this.powerModeService.PreventSleepMode();
      Log.Info("Full screen mode started");
    }

    public override void OnUnloaded()
    {
      base.OnUnloaded();
      Log.Info("Full screen mode stopped");

      this.mouseCursorHandler.StopHideCursorTimer();
      SystemEvents.PowerModeChanged -= OnPowerModeChanged;
      RenderCapability.TierChanged -= OnRenderCapabilityTierChanged;

      this.mouseCursorHandler.StopHideCursorTimer();
      // Restores the default power mode after the sleep prevention requested in OnLoaded.
      this.powerModeService.ResumeDefaultMode();
    }

    protected virtual void OnPowerModeChanged(object sender, PowerModeChangedEventArgs eventArgs)
    {
      Log.Info("Power mode changed to '{0}'", eventArgs.Mode);
    }

    protected virtual void OnRenderCapabilityTierChanged(object sender, EventArgs e)
    {
      Log.Info("Render tier changed");
    }

    private void ShowMouseCursor(MouseEventArgs mouseEventArgs)
    {
      if (mouseEventArgs == null)
      {
        return;
      }

      // The view's element must be an IInputElement, because the cast is not checked.
      var mousePosition = mouseEventArgs.GetPosition((IInputElement)this.View.Element);

      // Compares with the previous position, so a repeated event at the same point leaves the
      // cursor as it is.
      if (this.lastMousePosition != mousePosition)
      {
        this.mouseCursorHandler.ShowMouseCursor();
      }

      this.lastMousePosition = mousePosition;
    }
  }
}
