namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using Telvonex.Core.Contracts;


    /// <inheritdoc />
    internal class XmlParser : IXmlParser
    {
        /// <inheritdoc />
        public Vmd2Configuration ParseConfiguration(XDocument configurationXml)
        {
            Parameter.RequiresNotNull(configurationXml, nameof(configurationXml));
            // An area that is absent from the XML gives an empty list, not an error, so a camera
            // without an exclude area parses fine.
            return new Vmd2Configuration(
                GetPointsForArea(configurationXml, XmlConstants.DetectionArea), 
                GetPointsForArea(configurationXml, XmlConstants.ExcludeArea));
        }

        /// <summary>
        ///     Gets the points for an area.
        /// </summary>
        /// <param name="configurationXml">The configuration xml.</param>
        /// <param name="areaName">The area name.</param>
        /// <returns>The <see cref="IEnumerable{PointF}" />.</returns>
        private static IEnumerable<PointF> GetPointsForArea(XContainer configurationXml, string areaName)
        {
            // Points of every namedObject with the matching name are concatenated. ToList forces
            // parsing here, so XmlException is raised inside the caller's try block instead of on
            // a later enumeration.
            return
                configurationXml.Descendants(XmlConstants.NamedObject)
                    .Where(a => a.Attributes(XmlConstants.Name).Any(n => n.Value == areaName))
                    .Descendants(XmlConstants.Point)
                    .Select(ParsePoint)
                    .ToList();
        }

        /// <summary>
        ///     Parses a point element into a PointF.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>
        ///     The <see cref="PointF" />.
        /// </returns>
        private static PointF ParsePoint(XElement point)
        {
            return new PointF(ParseFloat(point.Attribute(XmlConstants.X)), ParseFloat(point.Attribute(XmlConstants.Y)));
        }

        /// <summary>
        ///     Parses the float.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>
        ///     The <see cref="float" />.
        /// </returns>
        /// <exception cref="XmlException">The exception that is thrown when a parse operation.</exception>
        private static float ParseFloat(XAttribute attribute)
        {
            float result;
            // A missing attribute and unparsable text both end in XmlException. NumberStyles.Any
            // also accepts signs, exponents and thousands separators.
            if (attribute != null
                && float.TryParse(
                    attribute.Value, 
                    NumberStyles.Any, 
                    CultureInfo.InvariantCulture, 
                    out result))
            {
                return result;
            }

            throw new XmlException("Error while parsing point float");
        }
    }
}
