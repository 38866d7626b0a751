/*
 * Contract that upgrades a settings XDocument, given a description, from one integer version to
 * another, and returns an XDocument.
 */
using System.Xml.Linq;

namespace Common.Settings
{
    public interface ISettingsUpgradeService
    {
        XDocument Upgrade(XDocument settings, string description, int fromVersion, int currentVersion);
    }
}
