using System.Runtime.InteropServices;

namespace CameraCompanion.Components.Startup
{
    /// <summary>
    /// Native methods that are either not available in .Net or have an inconvenient signature.
    /// </summary>
    internal static class NativeMethods
    {
        internal static readonly int SPI_GETSCREENSAVERRUNNING = 114;

        /// <summary>
        /// Returns nonzero on success. For the screen saver query, lpvParam receives nonzero while
        /// a screen saver is running.
        /// </summary>
        [DllImportAttribute("user32.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Unicode)]
        internal static extern int SystemParametersInfo(
            int uAction,
            int uParam,
            ref int lpvParam,
            int fuWinIni);
    }
}
