/*
 * Builds a per-product data folder under the machine-wide application data folder from the entry
 * assembly's company and product names, then loads the log4net configuration template from that
 * folder. The template is resolved with the app domain's friendly name and a debug-log subfolder,
 * then activated.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Telvonex.Log4NetLogger;

namespace CameraCompanion.ApplicationStartup
{
    public static class LoggingConfigurator
    {
        private const string Log4NetConfigurationFileName = "log4net.config";
        /// <summary>
        /// Subfolder of the per-product data folder where debug logs are written.
        /// </summary>
        internal const string DebugLogsFolderName = "DebugLogs";

        private static string ProductName
        {
            // Re-reads the entry assembly's file version info on every access.
            get { return EntryAssemblyFileVersionInfo().ProductName; }
        }

        private static string CompanyName
        {
            get { return EntryAssemblyFileVersionInfo().CompanyName; }
        }

        public static void InitializeLog4Net()
        {
            // Nests company then product, e.g. company C and product P give
            // CommonApplicationData\C\P, and debug logs go to CommonApplicationData\C\P\DebugLogs.
            var applicationDataFolder = Path.Combine(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName), ProductName);
            var debugLogsFolder = Path.Combine(applicationDataFolder, DebugLogsFolderName);
            Log4NetConfigurationTemplate.GetConfigurationTemplate(Log4NetConfigurationFileName, applicationDataFolder)
                                .Resolve(AppDomain.CurrentDomain.FriendlyName, debugLogsFolder)
                                .Activate();
        }

        private static FileVersionInfo EntryAssemblyFileVersionInfo()
        {
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            return fileVersionInfo;
        }
    }
}
