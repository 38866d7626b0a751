/*
 * Base view model for dialogs that remember their window geometry. The constructor loads the saved
 * top, left, height, width and state, and resets them to NaN if the window would be too small or
 * too far off the virtual screen. OnLoaded turns an all-NaN saved geometry into a centered window
 * at 98% of the maximum dialog size. OnUnloaded applies the same checks again and writes the
 * current geometry back to the setting. Height and Width only change while the state is Normal, so
 * a maximized dialog keeps the size it had before.
 */
using System;
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Components.ApplicationWindow;
using CameraCompanion.Components.Recordings.FrameByFrame;
using global::Common.Settings;
using CameraCompanion.Common.UI.ConsistentDialogs;

namespace CameraCompanion.Components.ConsistentDialogs
{
  public abstract class ConsistentDialogViewModelBase : global::Common.Help.HelpEnabledDialogViewModelBase
  {
    #region Constants

    /// <summary>
    /// A dialog edge may lie up to 50 pixels beyond the virtual screen before the dialog counts as
    /// misplaced.
    /// </summary>
    private const int MaxPixelsOutsideScreen = 50;
    private const int MinPixelsWindowHeight = 400;
    private const int MinPixelsWindowWidth = 400;
    /// <summary>
    /// Example: a maximum dialog area of 1000x800 at origin (0,0) gives a 980x784 window with Left
    /// 10 and Top 8.
    /// </summary>
    private const double DefaultHeightAndWidthFactor = 0.98;

    #endregion

    #region Members
    private readonly IScreenParameters screenParameters;
    private readonly IReadWriteSetting<WindowPropertiesSerializable> dialogSettings;

    #endregion

    #region Constructors

    protected ConsistentDialogViewModelBase(IReadWriteSetting<WindowPropertiesSerializable> dialogSettings, IScreenParameters screenParameters, global::Common.Help.IHelpService helpService, global::Common.Help.HelpId helpId) :

      base(helpId, helpService)
    {
      Parameter.RequiresNotNull(dialogSettings, "dialogSettings");
      Parameter.RequiresNotNull(screenParameters, "screenParameters");

      this.dialogSettings = dialogSettings;
      this.screenParameters = screenParameters;

      LoadAdjustProperties();
    }

    #endregion

    #region Properties

    #region IBehavingWindowViewModel Members

    public double Height
    {
      get { return Get<double>("Height"); }
      // Writes are ignored unless State is Normal, so the size kept is the one from the last
      // Normal state.
      set { if (State == System.Windows.WindowState.Normal) Set(value, "Height"); }
    }

    public double Width
    {
      get { return Get<double>("Width"); }
      set { if (State == System.Windows.WindowState.Normal) Set(value, "Width"); }
    }

    #endregion

    #endregion

    #region ViewModelBase Overrides

    public override void OnLoaded()
    {
      // Checks the saved setting, not the current properties, and only when all four saved values
      // are NaN.
      if (HasDefaultSizeAndPosition())
      {
        // State is set to Normal first so that the Height and Width setters accept the new values.
        State = WindowState.Normal;

        var maxDialogSize = DialogSizeHelper.GetMaxDialogSize(Application.Current.MainWindow);

        Height = maxDialogSize.Height * DefaultHeightAndWidthFactor;
        Width = maxDialogSize.Width * DefaultHeightAndWidthFactor;
        // Centers the window inside the maximum area and then shifts it by that area's origin.
        Top = (maxDialogSize.Height - Height) / 2 + maxDialogSize.Y;
        Left = (maxDialogSize.Width - Width) / 2 + maxDialogSize.X;

        NotifyAllPropertiesChanged();
      }
    }

    public override void OnUnloaded()
    {
      // A geometry that is too small or misplaced is saved as NaN, so the next open falls back to
      // the default centered layout.
      if (CheckIfWindowShouldBeRestored())
      {
        ResetWindowSizeAndPosition();
      }

      // The geometry is saved even when maximized; Height and Width then hold the last values
      // accepted while Normal.
      dialogSettings.Value = new WindowPropertiesSerializable()
      {
        Height = Height,
        Left = Left,
        State = WindowStateConverter.ToStringFromWindowState(State),
        Top = Top,
        Width = Width
      };
    }

    #endregion

    #region Private methods

    private void LoadAdjustProperties()
    {
      Log.Info("Loading window properties, State:{0}, Height:{1}, Width:{2}, Left:{3}, Top:{4}", dialogSettings.Value.State, dialogSettings.Value.Height,
        dialogSettings.Value.Width, dialogSettings.Value.Left, dialogSettings.Value.Top);

      // Size is assigned before State is loaded, so whether Height and Width take effect depends
      // on the State in force at this moment.
      Top = dialogSettings.Value.Top;
      Left = dialogSettings.Value.Left;
      Height = dialogSettings.Value.Height;
      Width = dialogSettings.Value.Width;

      // All four values are checked together, because the off-screen rules combine position with
      // size.
      if (CheckIfWindowShouldBeRestored())
      {
        ResetWindowSizeAndPosition();
      }

      var state = WindowStateConverter.ToWindowState(dialogSettings.Value.State);
      // Any saved state other than Maximized, Minimized included, opens as Normal.
      State = state == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
    }

    private bool HasDefaultSizeAndPosition()
    {
      // A partial NaN geometry does not count as default; every one of the four values must be
      // NaN.
      return Double.IsNaN(dialogSettings.Value.Height) &&
             Double.IsNaN(dialogSettings.Value.Left) &&
             Double.IsNaN(dialogSettings.Value.Top) &&
             Double.IsNaN(dialogSettings.Value.Width);
    }

    private bool CheckIfWindowShouldBeRestored()
    {
      return IsTooSmall() || IsMisplaced();
    }

    private bool IsTooSmall()
    {
      // Comparisons with NaN are false, so a reset geometry is never judged too small.
      return Height < MinPixelsWindowHeight ||
             Width < MinPixelsWindowWidth;
    }

    private bool IsMisplaced()
    {
      return IsOutsideOnTheLeft() ||
             IsOutsideOnTheRight() ||
             IsOutsideOnTheTop() ||
             IsOutsideOnTheBottom();
    }

    private bool IsOutsideOnTheLeft()
    {
      // Example: with the virtual screen's left edge at 0, a Left of -40 is tolerated, while -60
      // counts as misplaced.
      return Left < screenParameters.VirtualScreenLeft &&
             Math.Abs(Left - screenParameters.VirtualScreenLeft) > MaxPixelsOutsideScreen;
    }

    private bool IsOutsideOnTheRight()
    {
      // The right edge is found from Left plus Width and compared with the virtual screen's right
      // edge.
      var dialogRightX = Left + Width;
      var screenRightX = screenParameters.VirtualScreenLeft + screenParameters.VirtualScreenWidth;
      return dialogRightX > screenRightX &&
             Math.Abs(dialogRightX - screenRightX) > MaxPixelsOutsideScreen;
    }

    private bool IsOutsideOnTheTop()
    {
      return Top < screenParameters.VirtualScreenTop &&
             Math.Abs(Top - screenParameters.VirtualScreenTop) > MaxPixelsOutsideScreen;
    }

    private bool IsOutsideOnTheBottom()
    {
      // The bottom edge is found the same way, from Top plus Height against the screen's bottom.
      var dialogBottomY = Top + Height;
      var screenBottomY = screenParameters.VirtualScreenTop + screenParameters.VirtualScreenHeight;
      return dialogBottomY > screenBottomY &&
             Math.Abs(dialogBottomY - screenBottomY) > MaxPixelsOutsideScreen;
    }

    private void ResetWindowSizeAndPosition()
    {
      Log.Info("Resetting window size and position");
      // HasDefaultSizeAndPosition reads the saved setting, not these properties. A reset here
      // therefore leads to the default layout only after OnUnloaded has saved all four values as
      // NaN.
      Left = double.NaN;
      Top = double.NaN;
      Height = double.NaN;
      Width = double.NaN;
    }

    #endregion
  }
}
