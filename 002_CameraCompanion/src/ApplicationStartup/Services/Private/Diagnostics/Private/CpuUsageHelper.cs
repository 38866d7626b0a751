/*
 * Reads raw CPU timing counters through native calls and converts the FILETIME values into
 * DateTime and TimeSpan. Either public method returns null when its native call fails, which
 * CpuUsage treats as a failed sample.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using Telvonex.Core.Logging;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class CpuUsageHelper : ICpuUsageHelper
    {
        public SystemTimingInfo GetSystemTimes()
        {
            TimeSpan idleTime;
            TimeSpan kernelTime;
            TimeSpan userTime;
            if (!NativeMethods.GetSystemTimes(out idleTime, out kernelTime, out userTime))
            {
                return null;
            }
            return new SystemTimingInfo(idleTime, kernelTime, userTime);
        }
        public ProcessTimingInfo GetCurrentProcessTimeInfo()
        {            
            IntPtr processHandle;
            try
            {
                // Reading the current process handle can throw InvalidOperationException; that
                // case is logged and reported as null, like a failed native call.
                processHandle = Process.GetCurrentProcess().Handle;
            }
            catch (InvalidOperationException e)
            {
                Log.Warn("Could not retrieve current process. {0}", e);
                return null;
            }

            FILETIME creationTime, exitTime, kernelTime, userTime;
            if (NativeMethods.GetProcessTimes(processHandle, out creationTime, out exitTime, out kernelTime, out userTime))
            {
                // A zero exit time maps to DateTime.MinValue here and then to a null ExitTime
                // below.
                var exitTimeDateTime = GetDateTimeFromFiletime(exitTime);
                return new ProcessTimingInfo(
                    GetDateTimeFromFiletime(creationTime),
                    exitTimeDateTime == DateTime.MinValue ? null : (DateTime?)exitTimeDateTime,
                    GetTimeSpanFromFileTime(kernelTime),
                    GetTimeSpanFromFileTime(userTime));
            }
            return null;
        }

        private static DateTime GetDateTimeFromFiletime(FILETIME fileTime)
        {
            if (fileTime.dwHighDateTime == 0 && fileTime.dwLowDateTime == 0)
            {
                return DateTime.MinValue;
            }
            else
            {
                return DateTime.FromFileTimeUtc(FileTimeToLong(fileTime));
            }
        }
        private static TimeSpan GetTimeSpanFromFileTime(FILETIME time)
        {
            var zeroFiletime = new FILETIME(); // time span are relative and cannot take a time of zero (Jan 1, 1601) as relative to 
            // Converting both the value and a zero FILETIME and then subtracting yields the raw
            // 100-nanosecond count as a TimeSpan, because one FILETIME unit equals one tick;
            // 10,000,000 units give one second.
            return DateTime.FromFileTimeUtc(FileTimeToLong(time)).Subtract(DateTime.FromFileTimeUtc(FileTimeToLong(zeroFiletime)));
        }
        private static long FileTimeToLong(FILETIME fileTime)
        {
            // See https://blogs.msdn.microsoft.com/oldnewthing/20110909-00/?p=9723/
            var dwLowDateTimeBytes = BitConverter.GetBytes(fileTime.dwLowDateTime);
            var dwHighDateTimeBytes = BitConverter.GetBytes(fileTime.dwHighDateTime);
            // Round-tripping through bytes reinterprets the signed int fields as unsigned, so a
            // low part with its top bit set is not sign-extended into the high half. For example,
            // low -1 and high 1 become 4294967295 and 1, which combine to 8589934591.
            uint y1 = BitConverter.ToUInt32(dwLowDateTimeBytes, 0);
            uint y2 = BitConverter.ToUInt32(dwHighDateTimeBytes, 0);
            return ((long)y2 << 32) | y1;
        }
    }
}
