/*
 * Adds the running executable to, or removes it from, the current user's Run registry key, which
 * launches listed programs at sign-in. Both methods use the injected product-name setting as the
 * value name, so they act on the same entry only while that setting is unchanged.
 */
using Common.Settings;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Telvonex.Core.Logging;

namespace CameraCompanion.Components.Configuration.Customize
{
    internal class WindowsStartupService : IWindowsStartupService
    {
        private const string UserRunRegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        private readonly IProductNameSetting productNameSetting;

        public WindowsStartupService(IProductNameSetting productNameSetting)
        {
            this.productNameSetting = productNameSetting;
        }

        public void AddApplicationToWindowsStartup()
        {
            Log.Info("Setting application startup key");
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(UserRunRegistryPath, true))
            {
                // A missing Run key is silently skipped, so neither method throws in that case.
                if (registryKey != null)
                {
                    // Quoting the location keeps a path with spaces as one command; an existing
                    // value of the same name is overwritten.
                    registryKey.SetValue(this.productNameSetting.Value, "\"" + Assembly.GetEntryAssembly().Location + "\"");
                }
            }  
        }

        public void RemoveApplicationFromWindowsStartup()
        {
            Log.Info("Removing application startup key");
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(UserRunRegistryPath, true))
            {
                if (registryKey != null)
                {
                    // Passing false makes deleting an absent value a no-op instead of an
                    // exception.
                    registryKey.DeleteValue(this.productNameSetting.Value, false);
                }
            }
        }        
    }
}
