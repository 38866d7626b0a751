// Stand-in for the maker's library Telvonex.Log4NetLogger: a log4net XML configuration file read from disk, with placeholders for the application name and the debug-logs folder still in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Telvonex.Log4NetLogger
{
    public class Log4NetConfigurationTemplate
    {
        public const string ApplicationNamePlaceholder = "$(ApplicationName)";
        public const string DebugLogsFolderPlaceholder = "$(DebugLogsFolder)";

        private readonly string path;
        private readonly XmlDocument document;

        private Log4NetConfigurationTemplate(string path, XmlDocument document)
        {
            this.path = path;
            this.document = document;
        }

        // Looks for the file in the given folder first (a copy placed there overrides the shipped one), then beside the program.
        public static Log4NetConfigurationTemplate GetConfigurationTemplate(string fileName, string applicationDataFolder)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            var candidates = new List<string>();
            if (!string.IsNullOrEmpty(applicationDataFolder))
            {
                candidates.Add(Path.Combine(applicationDataFolder, fileName));
            }

            candidates.Add(Path.Combine(AppContext.BaseDirectory, fileName));

            foreach (var candidate in candidates)
            {
                if (File.Exists(candidate))
                {
                    var document = new XmlDocument();
                    document.Load(candidate);
                    return new Log4NetConfigurationTemplate(candidate, document);
                }
            }

            throw new FileNotFoundException(
                "The log4net configuration was not found in any of: " + string.Join("; ", candidates),
                fileName);
        }

        // Replaces the placeholders in every attribute value and text of the configuration.
        public Log4NetConfiguration Resolve(string applicationName, string debugLogsFolder)
        {
            var resolved = (XmlDocument)document.CloneNode(true);
            Substitute(resolved.DocumentElement, applicationName ?? string.Empty, debugLogsFolder ?? string.Empty);

            var element = resolved.DocumentElement;
            if (element.LocalName != "log4net")
            {
                element = element.SelectSingleNode("log4net") as XmlElement;
                if (element == null)
                {
                    throw new InvalidOperationException("The file " + path + " holds no <log4net> element.");
                }
            }

            return new Log4NetConfiguration(path, element);
        }

        private static void Substitute(XmlNode node, string applicationName, string debugLogsFolder)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    attribute.Value = Replace(attribute.Value, applicationName, debugLogsFolder);
                }
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
                {
                    child.Value = Replace(child.Value, applicationName, debugLogsFolder);
                }
                else if (child.NodeType == XmlNodeType.Element)
                {
                    Substitute(child, applicationName, debugLogsFolder);
                }
            }
        }

        private static string Replace(string value, string applicationName, string debugLogsFolder)
        {
            return value
                .Replace(ApplicationNamePlaceholder, applicationName)
                .Replace(DebugLogsFolderPlaceholder, debugLogsFolder);
        }
    }
}
