/*
 * P/Invoke binding to the Win32 GetUserGeoID call, which returns the user's geographical location
 * id for the GeoIdType class that is passed in.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Runtime.InteropServices; // DllImport

    internal static class NativeMethods
    {
        /// <summary>
        /// SetLastError lets callers read the Win32 error through Marshal.GetLastWin32Error.
        /// ExactSpelling stops the runtime from looking for entry names with an A or W suffix.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, ExactSpelling = true)]
        internal static extern int GetUserGeoID(GeoIdType geoIdType);

        internal enum GeoIdType
        {
            Region = 14,
            Nation = 16
        }
    }
}
