/*
 * Sets up log4net at startup from a configuration template. The company and product names are read
 * from the entry assembly's version resource and combined under the common application data
 * folder. The template is looked up in that product folder, and a DebugLogs folder inside it
 * becomes the log location when the template is resolved with the app domain's friendly name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Telvonex.Log4NetLogger;

namespace CameraCompanion.Components.ExceptionHandling
{
    public static class LoggingConfigurator
    {
        private const string Log4NetConfigurationFileName = "log4net.config";
        private const string DebugLogsFolderName = "DebugLogs";

        /// <summary>
        /// Each read loads the entry assembly's version info again, because nothing is cached
        /// between the two name properties.
        /// </summary>
        private static string ProductName
        {
            get
            {
                FileVersionInfo fileVersionInfo = EntryAssemblyFileVersionInfo();
                return fileVersionInfo.ProductName;
            }
        }

        private static string CompanyName
        {
            get
            {
                FileVersionInfo fileVersionInfo = EntryAssemblyFileVersionInfo();
                return fileVersionInfo.CompanyName;
            }
        }

        public static void InitializeLog4Net()
        {
            // For example, company C and product P give CommonApplicationData\C\P as the template
            // folder and CommonApplicationData\C\P\DebugLogs for the logs.
            string applicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string companyFolder = Path.Combine(applicationData, CompanyName);
            string productFolder = Path.Combine(companyFolder, ProductName);
            string debugLogPath = Path.Combine(productFolder, DebugLogsFolderName);

            Log4NetConfigurationTemplate configTemplate = Log4NetConfigurationTemplate.GetConfigurationTemplate(Log4NetConfigurationFileName, productFolder);
            Log4NetConfiguration resolved = configTemplate.Resolve(AppDomain.CurrentDomain.FriendlyName, debugLogPath);
            resolved.Activate();
        }

        private static FileVersionInfo EntryAssemblyFileVersionInfo()
        {
            string entryLocation = Assembly.GetEntryAssembly().Location;
            return FileVersionInfo.GetVersionInfo(entryLocation);
        }
    }
}
