using System;
using System.Runtime.InteropServices;

namespace CameraCompanion.SignIn.Private
{
    internal static class NativeMethods
    {
        private const int InternetOptionEndBrowserSession = 42;

        /// <summary>
        /// Ends the browser session of this process (WinINet), so that the sign-in page does not sign in again with the
        /// session cookies of an earlier sign-in.
        /// </summary>
        public static void ClearCache()
        {
            InternetSetOption(IntPtr.Zero, InternetOptionEndBrowserSession, IntPtr.Zero, 0);
        }

        [DllImport("wininet.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);
    }
}
