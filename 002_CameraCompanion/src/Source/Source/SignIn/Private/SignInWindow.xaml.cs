/*
 * Keeps the sign-in window centered over its owner while it is loaded. OnLoaded reads Owner, so
 * Owner must be set before the window loads or that handler throws. Handlers on the owner are
 * attached in OnLoaded and removed in OnUnloaded, so the owner's events stop moving this window
 * once it is unloaded. When the owner moves, the window follows its center. When the owner is
 * resized to maximized, the window is instead centered on the screen that holds the application's
 * main window.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Telvonex.Core.Logging;

namespace CameraCompanion.SignIn.Private
{
    internal partial class SignInWindow
    {
        public SignInWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing right away means the owner handlers are attached only once, even if
            // Loaded is raised again.
            Loaded -= OnLoaded;
            Unloaded += OnUnloaded;
            Owner.LocationChanged += OnOwnerLocationChanged;
            Owner.SizeChanged += OnOwnerSizeChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Owner.LocationChanged -= OnOwnerLocationChanged;
            Owner.SizeChanged -= OnOwnerSizeChanged;
            Unloaded -= OnUnloaded;
        }

        private void OnOwnerLocationChanged(object sender, EventArgs eventArgs)
        {
            CenterWindowInParent();
        }

        private void OnOwnerSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (Owner.WindowState == WindowState.Maximized)
                CenterWindowOnScreen();
            else
                CenterWindowInParent();
        }

        private void CenterWindowInParent()
        {
            // Example: an owner at Left 100 and 800 wide, with this window 400 wide, gives Left =
            // 100 + (800 − 400) / 2 = 300.
            Left = Owner.Left + (Owner.ActualWidth - ActualWidth)/2;
            Top = Owner.Top + (Owner.ActualHeight - ActualHeight)/2;
        }

        private void CenterWindowOnScreen()
        {
            var screen = GetCurrentScreen();
            // Screen bounds are in device pixels; TransformFromDevice scales them to WPF units, so
            // at 150% scaling a 1920-pixel-wide screen becomes 1280 units.
            var fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            var origin = fromDevice.Transform(new System.Windows.Point(screen.Bounds.X, screen.Bounds.Y));
            var size = fromDevice.Transform(new Vector(screen.Bounds.Width, screen.Bounds.Height));
            Left = origin.X + (size.X - ActualWidth) / 2;
            Top = origin.Y + (size.Y - ActualHeight) / 2;
        }

        private static Screen GetCurrentScreen()
        {
            // The screen is taken from the application's main window, which may be a different
            // window from this one's Owner.
            return Screen.FromHandle(new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
        }
    }
}
