/*
 * Windows calls that keep the system and display awake and that read or set whether the screen
 * saver is active.
 */
using System;
using System.Runtime.InteropServices;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// The execution state flags of SetThreadExecutionState (ES_*).
    /// </summary>
    [Flags]
    internal enum ExecutionState : uint
    {
        None = 0,
        SystemRequired = 0x00000001,
        DisplayRequired = 0x00000002,
        /// <summary>
        /// With Continues, the state given lasts until it is changed by another call.
        /// </summary>
        Continues = 0x80000000
    }

    /// <summary>
    /// The screen saver actions of SystemParametersInfo (SPI_*).
    /// </summary>
    internal enum ScreenSaverParameters : uint
    {
        GetScreenSaverActive = 0x0010,
        SetScreenSaverActive = 0x0011
    }

    internal static class NativeMethods
    {
        /// <summary>
        /// Returns the previous execution state, or zero when the call fails.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

        /// <summary>
        /// For SetScreenSaverActive, uiParam carries the new setting; for GetScreenSaverActive,
        /// pvParam receives the current one.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SystemParametersInfo(ScreenSaverParameters uiAction, int uiParam, [MarshalAs(UnmanagedType.Bool)] ref bool pvParam, uint fWinIni);
    }
}
