/*
 * Builds a new camera configuration document from an existing one by replacing its motion
 * detection areas and rules. The template is copied, then every namedObject element and every
 * parameter under any rule element is removed. For each non-empty area, a polygon namedObject is
 * added under the first namedObjects element, and an Include or Exclude parameter naming that
 * object is added to the rule named "detection_0". The template passed in is never modified.
 * Coordinates are written with the invariant culture, so the output does not depend on the
 * machine's locale.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    using Telvonex.Core.Contracts;
    using Telvonex.Vapix;


    /// <inheritdoc />
    internal class XmlBuilder : IXmlBuilder
    {
        /// <inheritdoc />
        public XDocument UpdateConfiguration(XDocument template, Vmd2Configuration newConfiguration)
        {
            Parameter.RequiresNotNull(template, nameof(template));
            Parameter.RequiresNotNull(newConfiguration, nameof(newConfiguration));
            // Working on a deep copy means a failure part-way through cannot leave the caller's
            // template half edited.
            var result = new XDocument(template);
            // This removes every named object in the document, not just the two area names, so
            // only the areas added below remain.
            result.Descendants(XmlConstants.NamedObject).Remove();
            // Parameters are cleared on all rules; without this step, repeated updates would pile
            // up duplicate Include and Exclude parameters.
            result.Descendants(XmlConstants.Rule).Descendants(XmlConstants.Parameter).Remove();
            // If both areas are empty, the result has no named objects and no rule parameters, and
            // no template nodes are required, so nothing throws.
            if (newConfiguration.IncludeArea.Any())
            {
                // Example: four include points produce a namedObject named "Detection Area"
                // holding a geometry.polygon with four point elements, followed by a parameter
                // Include = "Detection Area" on the detection rule.
                AddPolygonArea(result, XmlConstants.DetectionArea, newConfiguration.IncludeArea);
                AddDetectionRule(result, XmlConstants.Include, XmlConstants.DetectionArea);
            }

            if (newConfiguration.ExcludeArea.Any())
            {
                AddPolygonArea(result, XmlConstants.ExcludeArea, newConfiguration.ExcludeArea);
                AddDetectionRule(result, XmlConstants.Exclude, XmlConstants.ExcludeArea);
            }
            return result;
        }

        /// <summary>
        ///     Adds the polygon area.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="areaName">The area name.</param>
        /// <param name="points">The points.</param>
        private static void AddPolygonArea(
            XDocument configuration, 
            string areaName, 
            IEnumerable<PointF> points)
        {
            // Only the first namedObjects element receives the new area.
            var namedObjects = configuration.Descendants(XmlConstants.NamedObjects).FirstOrDefault();
            if (namedObjects == null)
            {
                // A template without this node cannot hold areas, so it is reported as a protocol
                // error rather than skipped silently.
                throw new VapixProtocolException("Unable to find the named objects node");
            }

            namedObjects.Add(CreateArea(areaName, points));
        }

        /// <summary>
        ///     Adds the detection rule.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        private static void AddDetectionRule(XDocument configuration, string name, string value)
        {
            // The rule is matched on its name attribute; the first rule named "detection_0" is
            // used, and all other rules stay without parameters.
            var rule =
                configuration.Descendants(XmlConstants.Rule)
                    .FirstOrDefault(
                        a => a.Attributes(XmlConstants.Name).Any(n => n.Value == XmlConstants.Detection0));
            if (rule == null)
            {
                throw new VapixProtocolException("Unable to find the rule node");
            }

            // The parameter's value is the area's name, which is what ties the rule to the polygon
            // added under namedObjects.
            rule.Add(CreateParameter(name, value));
        }

        /// <summary>
        ///     Creates the parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///     The <see cref="XElement" />.
        /// </returns>
        private static XElement CreateParameter(string name, string value)
        {
            return new XElement(
                XmlConstants.Parameter, 
                new XAttribute(XmlConstants.Name, name), 
                new XAttribute(XmlConstants.Value, value));
        }

        /// <summary>
        ///     Creates the area.
        /// </summary>
        /// <param name="areaName">The area name.</param>
        /// <param name="points">The points.</param>
        /// <returns>
        ///     The <see cref="XElement" />.
        /// </returns>
        private static XElement CreateArea(string areaName, IEnumerable<PointF> points)
        {
            // The nesting is namedObject[name] > data[knownTypeName="geometry.polygon"] > polygon
            // > point*, which is the same path XmlParser reads back by area name and point
            // descendants.
            return new XElement(
                XmlConstants.NamedObject, 
                new XAttribute(XmlConstants.Name, areaName), 
                new XElement(
                    XmlConstants.Data, 
                    new XAttribute(XmlConstants.KnownTypeName, XmlConstants.GeometryPolygon), 
                    new XElement(XmlConstants.Polygon, CreatePolygonElementsFromPoints(points))));
        }

        /// <summary>
        ///     Creates the polygon elements from points.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns>
        ///     The <see cref="IEnumerable{XElement}" />.
        /// </returns>
        private static IEnumerable<XElement> CreatePolygonElementsFromPoints(IEnumerable<PointF> points)
        {
            // Points keep their input order; for example, 0.98f is written as "0.98" even on a
            // locale whose decimal separator is a comma.
            return points.Select(
                point =>
                new XElement(
                    XmlConstants.Point, 
                    new XAttribute(XmlConstants.X, point.X.ToString(CultureInfo.InvariantCulture)), 
                    new XAttribute(XmlConstants.Y, point.Y.ToString(CultureInfo.InvariantCulture))));
        }
    }
}
