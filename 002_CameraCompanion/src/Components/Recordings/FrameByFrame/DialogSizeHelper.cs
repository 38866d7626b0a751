using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Rectangle = System.Drawing.Rectangle;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    /// <summary>
    /// Responsible for correctly calculating bounds of dpi aware applications and computing max width and max height for 
    /// the monitor that is currently displaying the specified window.
    /// </summary>
    public static class DialogSizeHelper
    {
        /// <summary>
        /// Gets the dialog-size of current monitor by calculating display dpi, monitor work area and retrieving monitor dimensions
        /// </summary>
        public static Rectangle GetMaxDialogSize(Window window)
        {
            // The DPI scale comes from the main window's presentation source; without a source
            // both factors stay 1 and pixel sizes pass through unchanged.
            var source = PresentationSource.FromVisual(Application.Current.MainWindow);

            double dpiWidthFactor = 1;
            double dpiHeightFactor = 1;
            if (source != null)
            {
                Matrix matrix = source.CompositionTarget.TransformToDevice;
                dpiWidthFactor = matrix.M11;
                dpiHeightFactor = source.CompositionTarget.TransformToDevice.M22;
            }

            Rectangle screenSize = GetCurrentScreenSize(window);

            // Working area pixels divided by the DPI scale, floored. E.g. 2560 x 1400 at M11 = M22
            // = 1.5 gives 1706 x 933. X and Y are not scaled.
            return new Rectangle(screenSize.X, screenSize.Y, (int)Math.Floor(screenSize.Width / dpiWidthFactor), (int)Math.Floor(screenSize.Height / dpiHeightFactor));
        }

        /// <summary>
        /// Gets the size of current screen.
        /// </summary>
        private static Rectangle GetCurrentScreenSize(Window window)
        {
            var helper = new WindowInteropHelper(window);
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(helper.Handle);

            // The working area excludes the taskbar, on the screen that Screen.FromHandle picks
            // for this window.
            return screen.WorkingArea;
        }
    }
}
