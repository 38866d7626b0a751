/*
 * Holds user32 GetWindowLong/SetWindowLong imports and constants for reading and rewriting a
 * window's style bits.
 */
using System;
using System.Runtime.InteropServices;

namespace CameraCompanion.Components.Progress.Private
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Passed as nIndex to select the style value; WindowMenu is a bit within it.
        /// </summary>
        internal const int WindowStyles = -16;
        internal const int WindowMenu = 0x80000;

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
