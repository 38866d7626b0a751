using System;
using System.IO;
using System.Security;
using Microsoft.Win32;
using Telvonex.Core.Logging;

namespace Common.OS.Private
{
    /// <summary>
    /// Reads the Windows settings the program follows from the registry.
    /// </summary>
    internal class RegistryHelper : IRegistryHelper
    {
        private const string TimeZoneInformationKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\TimeZoneInformation";
        private const string DynamicDaylightTimeDisabled = "DynamicDaylightTimeDisabled";

        /// <summary>
        /// Whether "Adjust for daylight saving time automatically" is on: Windows turns it off by setting
        /// DynamicDaylightTimeDisabled to 1; without the value it is on.
        /// </summary>
        public bool IsAutomaticallyAdjustClockForDstEnabled()
        {
            try
            {
                var value = Registry.GetValue(TimeZoneInformationKey, DynamicDaylightTimeDisabled, 0);
                return !(value is int) || (int)value == 0;
            }
            catch (Exception exception) when (exception is SecurityException || exception is IOException
                || exception is UnauthorizedAccessException || exception is PlatformNotSupportedException)
            {
                Log.Warn("Could not read the daylight saving time setting: {0}", exception.Message);
                return true;
            }
        }
    }
}
