using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Microsoft.Win32;
using IViewModelBase = Telvonex.UI.Mvvm.IViewModelBase;
using RelayCommand = Telvonex.UI.Mvvm.RelayCommand;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// Base for full screen windows. It maximises the window on load, hides the idle mouse cursor
    /// and keeps the system awake until it is unloaded.
    /// </summary>
    internal abstract class FullScreenWindowViewModelBase : DialogViewModelBase, IFullScreenWindowViewModel
    {
        private readonly IMouseCursorHandler mouseCursorHandler;
        private readonly IPowerModeService powerModeService;
        private readonly ICommand mouseMoveCommand;

        private Point lastMousePosition;

        protected FullScreenWindowViewModelBase(IMouseCursorHandler mouseCursorHandler, IPowerModeService powerModeService)
        {
            this.mouseCursorHandler = mouseCursorHandler;
            this.powerModeService = powerModeService;
            // The command parameter is cast, so anything other than MouseEventArgs arrives as null
            // and is ignored.
            mouseMoveCommand = new RelayCommand(e => ShowMouseCursor(e as MouseEventArgs), null);
        }

        /// <summary>
        /// Gets the mouse move command.
        /// </summary>
        public ICommand MouseMoveCommand
        {
            get { return mouseMoveCommand; }
        }

        /// <summary>
        /// Gets or sets the window state.
        /// </summary>
        public WindowState WindowState
        {
            get { return Get<WindowState>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets the current content.
        /// </summary>
        public abstract IViewModelBase CurrentContent { get; }

        /// <summary>
        /// Gets the full screen text.
        /// </summary>
        public abstract string FullScreenText { get; }

        /// <summary>
        /// Called when the event view model is loaded.
        /// </summary>
        /// <remarks>This method is called when the view is loaded.</remarks>
        public override void OnLoaded()
        {
            base.OnLoaded();
            WindowState = WindowState.Maximized;
            // Static system events keep a reference to this instance until the handlers are
            // removed in OnUnloaded, so each subscription must stay paired with its removal.
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            RenderCapability.TierChanged += OnRenderCapabilityTierChanged;
            mouseCursorHandler.StartHideCursorTimer();
            // Sleep prevention lasts until ResumeDefaultMode is called in OnUnloaded.
            // PowerModeService ignores repeated calls.
            powerModeService.PreventSleepMode();
            Log.Info("Full screen mode started");
        }

        /// <summary>
        /// Called when the event view model is unloaded.
        /// </summary>
        /// <remarks>This method is called when the view is unloaded.</remarks>
        public override void OnUnloaded()
        {
            base.OnUnloaded();
            Log.Info("Full screen mode stopped");
            mouseCursorHandler.StopHideCursorTimer();
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            RenderCapability.TierChanged -= OnRenderCapabilityTierChanged;
            mouseCursorHandler.StopHideCursorTimer();
            powerModeService.ResumeDefaultMode();
        }

        /// <summary>
        /// Called when the power mode is changed.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="eventArgs">The event data.</param>
        protected virtual void OnPowerModeChanged(object sender, PowerModeChangedEventArgs eventArgs)
        {
            // This only logs. Derived windows override it to react.
            Log.Info("Power mode changed to '{0}'", eventArgs.Mode);
        }

        /// <summary>
        /// Called when the render capability tier is changed.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnRenderCapabilityTierChanged(object sender, EventArgs e)
        {
            Log.Info("Render tier changed");
        }

        /// <summary>
        /// Comparing positions filters out mouse-move events that arrive without the pointer
        /// moving, so only real movement shows the cursor and restarts the hide timeout.
        /// </summary>
        private void ShowMouseCursor(MouseEventArgs mouseEventArgs)
        {
            if (mouseEventArgs == null)
                return;

            var mousePosition = mouseEventArgs.GetPosition(View.Element);

            if (lastMousePosition != mousePosition)
            {
                mouseCursorHandler.ShowMouseCursor();
            }

            // Updated on every event so the next comparison is made against the latest position.
            lastMousePosition = mousePosition;
        }
    }
}
