using System;
using System.Xml.Linq;

using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;

using System.Globalization;
namespace Common.Settings.Private
{

    [SingleInstance]
    internal class SettingsUpgradeService : ISettingsUpgradeService
    {
        /// <summary>
        /// Tries to upgrade the settings document to the version. May throw exceptions. This implementation may be changed but needs to work in production.
        /// </summary>
        /// <param name="settings">The settings to upgrade</param>
        /// <param name="description">The description of the settings</param>
        /// <param name="fromVersion">The version to upgrade from</param>
        /// <param name="currentVersion">The version to upgrade to</param>
        /// <returns>The upgraded document</returns>
        public XDocument Upgrade(XDocument settings, string description, int fromVersion, int currentVersion)
        {
            // Only called by Load when the file version is lower than the current version.
            Log.Info("Upgrade from settings version {0}, to settings version {1} started.", fromVersion, currentVersion);

            // Documents older than version 2 are not migrated. They are replaced by an empty
            // document, so all stored settings are lost.
            if (fromVersion < 2)
            {
                settings = CreateNewSettingsDocument(settings, description, fromVersion);
            }

            // Every upgrade ends by stamping the target version. For example, going from 1 to 3
            // builds a new document with version "1", then overwrites it with "3".
            WriteVersionNumber(settings, currentVersion);

            Log.Info("Upgrade settings finished.");
            return settings;
        }

        private static void WriteVersionNumber(XDocument settings, int version)
        {
            // This FormatException reaches Load, which then resets the settings file.
            if (settings.Root.Attribute("version") == null || settings.Root.Attribute("version").Value == null)
            {
                throw new FormatException("Settings file has no version number.");
            }

            settings.Root.Attribute("version").Value = version.ToString(CultureInfo.InvariantCulture);
        }

        private static XDocument CreateNewSettingsDocument(XDocument settings, string description, int fromVersion)
        {
            // This version value is temporary; WriteVersionNumber overwrites it.
            var version = fromVersion.ToString(CultureInfo.InvariantCulture);
            var versionAttribute = new XAttribute("version", version);
            var descriptionAttribute = new XAttribute("description", description);

            settings = new XDocument(
                    new XDeclaration("1.0", "UTF-16", "yes"),
                    new XElement("settings", versionAttribute, descriptionAttribute));
            return settings;
        }
    }
}
