using System;
using System.Runtime.InteropServices;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// The Windows event log functions (advapi32) that back up an event log to a file.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>Opens the event log <paramref name="sourceName"/> of the computer <paramref name="uncServerName"/> (null: this one); IntPtr.Zero when it cannot.</summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenEventLog(string uncServerName, string sourceName);

        /// <summary>Saves the event log to the file <paramref name="backupFileName"/>, which must not exist yet.</summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool BackupEventLog(IntPtr eventLog, string backupFileName);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseEventLog(IntPtr eventLog);
    }
}
