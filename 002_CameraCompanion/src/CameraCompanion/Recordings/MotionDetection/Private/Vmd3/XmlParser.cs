/*
 * Reads one video source's VMD 3 settings back out of rule engine XML into a Vmd3Configuration,
 * mirroring what XmlBuilder writes. ParseConfiguration finds the ruleEngine whose analyticSource
 * equals videoSourceIndex + 1. It then looks up each setting by its namedObject name and converts
 * polygon points, integers and the visual confirmation flag using the invariant culture. Missing
 * integers or unparsable numbers raise XmlException, while a missing area yields an empty point
 * list.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    using Telvonex.Core.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// XML parser for VMD 3.
    /// </summary>
    internal class XmlParser : IXmlParser
    {
        /// <summary>
        /// Parses a VMD 3 configuration.
        /// </summary>
        /// <param name="configurationXml">VMD 3 configuration as XML.</param>
        /// <param name="videoSourceIndex">Video source index for which to parse configuration for.</param>
        /// <returns>VMD 3 configuration.</returns>
        public Vmd3Configuration ParseConfiguration(XDocument configurationXml, int videoSourceIndex)
        {
            Parameter.RequiresNotNull(configurationXml, nameof(configurationXml));
            Parameter.Requires(videoSourceIndex >= 0, nameof(videoSourceIndex));

            // Throws XmlException if that source has no ruleEngine. The builder reports the same
            // case as VapixProtocolException.
            var configuration = GetElementForVideoSourceIndex(configurationXml, videoSourceIndex);
            return new Vmd3Configuration(
                GetPointsForArea(configuration, XmlConstants.DetectionArea),
                GetExcludeAreas(configuration),
                GetIntegerForNamedObject(configuration, XmlConstants.ObjectDuration),
                GetIntegerForNamedObject(configuration, XmlConstants.ObjectWidth),
                GetIntegerForNamedObject(configuration, XmlConstants.ObjectHeight),
                GetIntegerForNamedObject(configuration, XmlConstants.TraveledDistance),
                GetVisualConfirmationValue(configuration));
        }

        private static XElement GetElementForVideoSourceIndex(XContainer configurationXml, int videoSourceIndex)
        {
            var configuration = XmlHelper.GetElementForVideoSourceIndex(configurationXml, videoSourceIndex);

            if (configuration == null)
            {
                throw new XmlException("Configuration for video source index {0} does not exist.".FormatInvariant(videoSourceIndex));
            }

            return configuration;
        }

        private static IEnumerable<IEnumerable<PointF>> GetExcludeAreas(XContainer configurationXml)
        {
            // Each exclude area is resolved again by name. Areas therefore come out in the
            // document order of their namedObject elements, not sorted by their number suffix.
            return GetExcludeAreaNames(configurationXml).Select(excludeArea => GetPointsForArea(configurationXml, excludeArea)).ToList();
        }

        private static IEnumerable<string> GetExcludeAreaNames(XContainer configurationXml)
        {
            return configurationXml.Descendants(XmlConstants.NamedObject).Where(IsExludeAreaElement).Select(element => element.Attribute(XmlConstants.Name).Value).ToList();
        }

        private static bool IsExludeAreaElement(XElement element)
        {
            // Uses an ordinal prefix match on "Exclude Area", so names such as "Exclude Area 1" or
            // "Exclude Area 12" both qualify.
            return element.Attribute(XmlConstants.Name).Value.StartsWith(XmlConstants.ExcludeArea, StringComparison.Ordinal);
        }

        private static IEnumerable<PointF> GetPointsForArea(XContainer configurationXml, string areaName)
        {
            // Collects the points of every namedObject with exactly this name. If none exists, the
            // result is an empty list rather than an error, and duplicate names would merge their
            // points.
            return configurationXml.Descendants(XmlConstants.NamedObject).Where(a => a.Attribute(XmlConstants.Name).Value == areaName).Descendants(XmlConstants.Point).Select(ParsePoint).ToList();
        }

        private static int GetIntegerForNamedObject(XContainer configurationXml, string namedObjectName)
        {
            // Takes the first int under the matching namedObject. A missing object or int element
            // raises XmlException.
            var element = configurationXml.Descendants(XmlConstants.NamedObject).Where(a => a.Attribute(XmlConstants.Name).Value == namedObjectName).Descendants(XmlConstants.Int).FirstOrDefault();
            if (element == null)
            {
                throw new XmlException("Integer value for named object or named object itself does not exist: {0}.".FormatInvariant(namedObjectName));
            }

            return ParseInt(element);
        }

        private static bool GetVisualConfirmationValue(XContainer configurationXml)
        {
            var element = configurationXml.Descendants(XmlConstants.NamedObject).Where(a => a.Attribute(XmlConstants.Name).Value == XmlConstants.VisualDuration).Descendants(XmlConstants.Int).FirstOrDefault();
            if (element == null)
            {
                throw new XmlException("Visual confirmation value does not exist.");
            }

            return ParseBool(element);
        }

        private static PointF ParsePoint(XElement element)
        {
            return new PointF(
                ParseFloat(element.Attribute(XmlConstants.X)), 
                ParseFloat(element.Attribute(XmlConstants.Y)));
        }

        private static float ParseFloat(XAttribute attribute)
        {
            float value;
            // NumberStyles.Any with the invariant culture accepts forms such as "0.25" or "1e3". A
            // missing attribute or text that does not parse throws XmlException instead of
            // returning 0.
            if (attribute != null && float.TryParse(attribute.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }

            throw new XmlException("Error while parsing string to float.");
        }

        private static int ParseInt(XElement element)
        {
            return ParseInt(element.Attribute(XmlConstants.Value));
        }

        private static bool ParseBool(XElement element)
        {
            var value = ParseInt(element.Attribute(XmlConstants.Value));
            // Only 0 and 1 are valid, matching what the builder writes; for example, 2 raises
            // XmlException.
            if (value != 0 && value != 1)
            {
                throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Invalid visual confirmation value: {0}.", value));
            }

            return value == 1;
        }

        private static int ParseInt(XAttribute attribute)
        {
            int value;
            // Because NumberStyles.Any allows a decimal point, "5.0" parses as 5 while "5.5"
            // fails. Values outside the int range also fail, and every failure becomes
            // XmlException.
            if (attribute != null && int.TryParse(attribute.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }

            throw new XmlException("Error while parsing string to int.");
        }
    }
}
