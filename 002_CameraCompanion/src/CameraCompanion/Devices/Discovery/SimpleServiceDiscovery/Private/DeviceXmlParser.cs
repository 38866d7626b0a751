/*
 * Turns device description XML text into an SsdpDevice. It collects the elements whose local name
 * is one of eight fixed names and reads each field from the first match. Namespaces are ignored
 * because only local names are compared, and absent fields come back as empty strings rather than
 * null. Parse errors of type XmlException are rethrown as SsdpException, with the source URI in
 * the message.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    internal class DeviceXmlParser : IDeviceXmlParser
    {
        /// <summary>
        /// Element local names are tested against this set with case-sensitive equality. The
        /// constants it reads are compile-time values, so declaring them below it is fine.
        /// </summary>
        private static readonly IEnumerable<string> Names = new[]
        {
                FriendlyName,
                Manufacturer,
                PresentationUrl,
                DeviceType,
                ModelName,
                UrlBase,
                Name,
                SerialNumber
        };

        private const string FriendlyName = "friendlyName";
        private const string Manufacturer = "manufacturer";
        private const string PresentationUrl = "presentationURL";
        private const string DeviceType = "deviceType";
        private const string ModelName = "modelName";
        private const string UrlBase = "URLBase";
        private const string Name = "UDN";
        private const string SerialNumber = "serialNumber";

        public SsdpDevice GetDevice(string deviceDescriptionXml, Uri sourceUri)
        {
            try
            {
                // elements is a deferred query, so each GetElementValue call below walks the whole
                // document again. When devices are nested, the first matching element in document
                // order wins.
                var elements = GetElements(XDocument.Parse(deviceDescriptionXml), Names);
                return new SsdpDevice(
                    GetElementValue(elements, FriendlyName),
                    GetElementValue(elements, Manufacturer),
                    GetElementValue(elements, PresentationUrl),
                    GetElementValue(elements, DeviceType),
                    sourceUri,
                    GetElementValue(elements, ModelName),
                    GetElementValue(elements, Name),
                    GetElementValue(elements, UrlBase),
                    GetElementValue(elements, SerialNumber).ToUpperInvariant());
            }
            catch (XmlException e)
            {
                throw new SsdpException(string.Format(CultureInfo.InvariantCulture, "Error when parsing XML document from {0}.", sourceUri), e);
            }
        }

        /// <summary>
        /// A missing element is replaced by a fresh empty XElement whose Value is an empty string,
        /// so the serial number's ToUpperInvariant call never sees null.
        /// </summary>
        private static string GetElementValue(IEnumerable<XElement> elements, string name)
        {
            return (elements.FirstOrDefault(element => string.Compare(element.Name.LocalName, name, StringComparison.OrdinalIgnoreCase) == 0) ?? new XElement(name)).Value;
        }

        private static IEnumerable<XElement> GetElements(XDocument document, IEnumerable<string> elementNames)
        {
            if (document != null)
            {
                return (from n in document.Descendants()
                        where n.NodeType == XmlNodeType.Element && elementNames.Contains(n.Name.LocalName)
                        select n);
            }

            return new XElement[0];
        }
    }
}
