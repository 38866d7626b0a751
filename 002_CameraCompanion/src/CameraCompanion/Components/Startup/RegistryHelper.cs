/*
 * Looks up the file path registered for a COM class by reading the default value of its
 * InprocServer32 key under HKEY_CLASSES_ROOT. It returns null instead of throwing when the key is
 * missing or access fails.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security;
using Telvonex.Core.Logging;
using Microsoft.Win32;

namespace CameraCompanion.Components.Startup
{
    public class RegistryHelper : IRegistryHelper
    {
        /// <summary>
        /// The doubled braces are literal braces, so a Guid formats in its default hyphenated form
        /// inside them, as in CLSID\{guid}\InprocServer32.
        /// </summary>
        private const string ClsidRegistryKeyPath = @"CLSID\{{{0}}}\InprocServer32";

        public string ReadRegisteredFilePath(Guid clsid)
        {
            try
            {
                return ReadRegistry(clsid);
            }
            catch (SecurityException exception)
            {
                Log.Error("Not allowed to read registry for registered clsid: {0}", exception);
            }
            catch (IOException exception)
            {
                Log.Error("Could not read registry for registered clsid: {0}", exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Error("User do not have registry permissions: {0}", exception);
            }

            // Only these three exception types are absorbed; any other exception propagates to the
            // caller.
            return null;
        }

        private static string ReadRegistry(Guid clsid)
        {
            var registryKeyPath = string.Format(CultureInfo.InvariantCulture, ClsidRegistryKeyPath, clsid);
            using (var registryKey = Registry.ClassesRoot.OpenSubKey(registryKeyPath))
            {
                // A key that exists but has no string default value also yields null, without the
                // error log below.
                if (registryKey != null)
                    return registryKey.GetValue(null) as string;
            }

            Log.Error("Corrupted COM class registration. Cannot read registry for CLSID: " + clsid);
            return null;
        }
    }
}
