/*
 * Rewrites the VMD 3 rule engine XML that holds motion detection settings for each video source.
 * UpdateConfiguration works on a copy of the given document. It finds the ruleEngine for one
 * source and strips its named objects and rule parameters. Each setting except the channel is then
 * written twice: once as a namedObject holding the value, and once as a parameter on the
 * detection_0 rule that refers to that namedObject by name. EnableConfigurationsForAllSources
 * instead edits the given container in place: it enables each existing per-source ruleEngine and
 * adds one built from a default resource where a source has none. Sources are addressed by
 * zero-based index but stored one-based in the XML.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    using Telvonex.Core.Contracts;
    using Telvonex.Vapix;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// XML builder for VMD 3.
    /// </summary>
    internal class XmlBuilder : IXmlBuilder
    {
        /// <summary>
        /// Updates a configuration for selected video source.
        /// </summary>
        /// <param name="document">VMD 3 XML document to update.</param>
        /// <param name="newConfiguration">New configuration.</param>
        /// <param name="videoSourceIndex">Video source index for which to change configuration for.</param>
        /// <returns>Updated XML document.</returns>
        public XDocument UpdateConfiguration(XDocument document, Vmd3Configuration newConfiguration, int videoSourceIndex)
        {
            Parameter.RequiresNotNull(document, nameof(document));
            Parameter.RequiresNotNull(newConfiguration, nameof(newConfiguration));
            Parameter.Requires(videoSourceIndex >= 0, nameof(videoSourceIndex));

            // Working on a copy leaves the caller's document untouched, and the result returned
            // below is the copy's document, reached through the found element. If no ruleEngine
            // has an analyticSource equal to videoSourceIndex + 1, VapixProtocolException is
            // thrown.
            var configuration = GetElementForVideoSourceIndex(new XDocument(document), videoSourceIndex);
            // Clearing must come first because every step below appends. Without it, a second
            // update would leave the old named objects and rule parameters beside the new ones. It
            // removes all namedObject elements in this ruleEngine and the parameters of all its
            // rule elements.
            ClearConfiguration(configuration);
            AddDetectionAreaToConfiguration(configuration, newConfiguration.DetectionArea);
            AddExcludeAreasToConfiguration(configuration, newConfiguration.ExcludeAreas);
            AddObjectDurationToConfiguration(configuration, newConfiguration.ObjectDuration);
            AddObjectWidthToConfiguration(configuration, newConfiguration.ObjectWidth);
            AddObjectHeightToConfiguration(configuration, newConfiguration.ObjectHeight);
            AddTraveledDistanceToConfiguration(configuration, newConfiguration.TraveledDistance);
            AddVisualConfirmationToConfiguration(configuration, newConfiguration.VisualConfirmation);
            // The channel is written directly as the one-based number, with no matching named
            // object. For example, index 2 gives value "3".
            AddChannelToConfiguration(configuration, videoSourceIndex);
            // Runs last, after every value has been written. If any earlier step throws, the copy
            // is discarded and the caller's document keeps its previous state.
            SetEnabledStatusToConfiguration(configuration);

            return configuration.Document;
        }

        /// <summary>
        /// Enables configurations for all video sources.
        /// </summary>
        /// <param name="container">VMD 3 XML document or element.</param>
        /// <param name="videoSourceCount">Video source count.</param>
        /// <returns>Updated XML document.</returns>
        /// <exception cref="VapixProtocolException">If <paramref name="container"/> contains an error.</exception>
        public XDocument EnableConfigurationsForAllSources(XContainer container, int videoSourceCount)
        {
            Parameter.RequiresNotNull(container, nameof(container));

            // Aggregate passes the same container through one EnableConfiguration call for each
            // index from 0 to videoSourceCount - 1, and each call mutates it in place. A negative
            // count makes Enumerable.Range throw ArgumentOutOfRangeException.
            return Enumerable.Range(0, videoSourceCount).Aggregate(container, EnableConfiguration).Document;
        }

        /// <summary>
        /// Unlike UpdateConfiguration, this edits the passed container directly. A source that
        /// already has a ruleEngine only gets status="enabled", and its settings are left as they
        /// are.
        /// </summary>
        private static XDocument EnableConfiguration(XContainer container, int videoSourceIndex)
        {
            var configuration = XmlHelper.GetElementForVideoSourceIndex(container, videoSourceIndex);
            if (configuration == null)
            {
                configuration = CreateConfigurationForVideoSource(videoSourceIndex);
                // The new ruleEngine goes under the first ruleEngines element. A document without
                // one is treated as a protocol error.
                var ruleEngines = container.Descendants(XmlConstants.RuleEngines).FirstOrDefault();
                if (ruleEngines == null)
                {
                    throw new VapixProtocolException("ruleEngines element missing.");
                }

                ruleEngines.Add(configuration);
            }
            else
            {
                configuration.SetAttributeValue(XmlConstants.Status, XmlConstants.Enabled);
            }

            return container.Document;
        }

        /// <summary>
        /// Builds a new ruleEngine from the embedded default XML. The resource is parsed again on
        /// every call, so each source gets its own elements. First() throws
        /// InvalidOperationException if the resource lacks any of the elements looked up below.
        /// </summary>
        private static XElement CreateConfigurationForVideoSource(int videoSourceIndex)
        {
            var parse = XDocument.Parse(Properties.Resources.DefaultVmd3Configuration);
            var videoSourceNumber = videoSourceIndex + 1;
            // For index 1 the source number is 2. The analyticSource value and the Channel
            // parameter become 2, which is what XmlHelper later matches on.
            parse.Descendants(XmlConstants.AnalyticSource).First().SetAttributeValue(XmlConstants.Value, videoSourceNumber);
            parse.Descendants(XmlConstants.Parameter).First(d => (string)d.Attribute(XmlConstants.Name) == XmlConstants.Channel).SetAttributeValue(XmlConstants.Value, videoSourceNumber);
            var xElement = parse.Descendants(XmlConstants.Event).First();
            // The format strings are filled with the same one-based number, so index 1 gives name
            // vmd3_video_2 and nicename "VMD 3: Video 2".
            xElement.SetAttributeValue(XmlConstants.Name, XmlConstants.EventNameFormat.FormatInvariant(videoSourceNumber));
            xElement.SetAttributeValue(XmlConstants.NiceName, XmlConstants.EventNiceNameFormat.FormatInvariant(videoSourceNumber));

            return parse.Root;
        }

        private static XElement GetElementForVideoSourceIndex(XContainer configurationXml, int videoSourceIndex)
        {
            var element = XmlHelper.GetElementForVideoSourceIndex(configurationXml, videoSourceIndex);
            if (element == null)
            {
                throw new VapixProtocolException("Configuration for video source index {0} does not exist.".FormatInvariant(videoSourceIndex));
            }

            return element;
        }

        private static void ClearConfiguration(XContainer configuration)
        {
            configuration.Descendants(XmlConstants.NamedObject).Remove();
            configuration.Descendants(XmlConstants.Rule).Descendants(XmlConstants.Parameter).Remove();
        }

        private static void AddDetectionAreaToConfiguration(XContainer configuration, IEnumerable<PointF> detectionArea)
        {
            AddPolygonArea(configuration, XmlConstants.DetectionArea, detectionArea);
            AddDetectionRule(configuration, XmlConstants.IncludeArea, XmlConstants.DetectionArea);
        }

        private static void AddExcludeAreasToConfiguration(XContainer configuration, IEnumerable<IEnumerable<PointF>> excludeAreas)
        {
            // Exclude areas are numbered from 1 in list order. The first polygon becomes
            // namedObject "Exclude Area 1" and rule parameter ExcludeArea1 with value "Exclude
            // Area 1". An empty sequence adds nothing.
            foreach (var tuple in excludeAreas.Select((excludeArea, index) => new { ExcludeArea = excludeArea, Index = index }))
            {
                AddPolygonArea(configuration, XmlConstants.ExcludeAreaFormat.FormatInvariant(tuple.Index + 1), tuple.ExcludeArea);
                AddDetectionRule(configuration, XmlConstants.ExcludeAreaAttributeFormat.FormatInvariant(tuple.Index + 1), XmlConstants.ExcludeAreaFormat.FormatInvariant(tuple.Index + 1));
            }
        }

        private static void AddObjectDurationToConfiguration(XContainer configuration, int objectDuration)
        {
            AddIntegerValue(configuration, XmlConstants.ObjectDuration, objectDuration);
            AddDetectionRule(configuration, XmlConstants.Time, XmlConstants.ObjectDuration);
        }

        private static void AddObjectWidthToConfiguration(XContainer configuration, int objectWidth)
        {
            AddIntegerValue(configuration, XmlConstants.ObjectWidth, objectWidth);
            AddDetectionRule(configuration, XmlConstants.Width, XmlConstants.ObjectWidth);
        }

        private static void AddObjectHeightToConfiguration(XContainer configuration, int objectHeight)
        {
            AddIntegerValue(configuration, XmlConstants.ObjectHeight, objectHeight);
            AddDetectionRule(configuration, XmlConstants.Height, XmlConstants.ObjectHeight);
        }

        private static void AddTraveledDistanceToConfiguration(XContainer configuration, int traveledDistance)
        {
            AddIntegerValue(configuration, XmlConstants.TraveledDistance, traveledDistance);
            AddDetectionRule(configuration, XmlConstants.Distance, XmlConstants.TraveledDistance);
        }

        private static void AddVisualConfirmationToConfiguration(XContainer configuration, bool visualConfirmation)
        {
            // The flag is stored as integer 1 or 0. These are the only two values XmlParser
            // accepts when reading it back.
            AddIntegerValue(configuration, XmlConstants.VisualDuration, visualConfirmation ? 1 : 0);
            AddDetectionRule(configuration, XmlConstants.Duration, XmlConstants.VisualDuration);
        }

        private static void AddChannelToConfiguration(XContainer configuration, int videoSourceIndex)
        {
            AddDetectionRule(configuration, XmlConstants.Channel, (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture));
        }

        private static void AddPolygonArea(XContainer container, string areaName, IEnumerable<PointF> points)
        {
            GetNamedObjects(container).Add(CreateArea(areaName, points));
        }

        private static void AddIntegerValue(XContainer configuration, string name, int value)
        {
            GetNamedObjects(configuration).Add(CreateInteger(name, value));
        }

        /// <summary>
        /// Every value goes into the first namedObjects element under the ruleEngine. If that
        /// element is missing, VapixProtocolException is thrown.
        /// </summary>
        private static XElement GetNamedObjects(XContainer configuration)
        {
            var namedObjectsElement = configuration.Descendants(XmlConstants.NamedObjects).FirstOrDefault();
            if (namedObjectsElement == null)
            {
                throw new VapixProtocolException("Unable to find the named objects node.");
            }

            return namedObjectsElement;
        }

        /// <summary>
        /// Produces namedObject name=areaName containing data knownTypeName="geometry.polygon" with
        /// one point per input point, in input order. An empty point sequence yields an empty
        /// polygon.
        /// </summary>
        private static XElement CreateArea(string areaName, IEnumerable<PointF> points)
        {
            return new XElement(
                XmlConstants.NamedObject,
                new XAttribute(XmlConstants.Name, areaName), 
                new XElement(
                    XmlConstants.Data, 
                    new XAttribute(XmlConstants.KnownTypeName, XmlConstants.GeometryPolygon), 
                    new XElement(XmlConstants.Polygon, CreatePolygonElementsFromPoints(points))));
        }

        /// <summary>
        /// Wraps a single integer in the same namedObject/data shape as a polygon, typed
        /// "core.int", so the parser can find it by name and read its int value attribute.
        /// </summary>
        private static XElement CreateInteger(string name, int value)
        {
            return new XElement(
                XmlConstants.NamedObject,
                new XAttribute(XmlConstants.Name, name), 
                new XElement(
                    XmlConstants.Data, 
                    new XAttribute(XmlConstants.KnownTypeName, XmlConstants.CoreInt), 
                    new XElement(XmlConstants.Int, new XAttribute(XmlConstants.Value, value.ToString(CultureInfo.InvariantCulture)))));
        }

        /// <summary>
        /// Coordinates are formatted with the invariant culture so the XML always uses a dot as
        /// decimal separator; for example, 0.25 stays "0.25" even where the current culture uses a
        /// comma. The parser reads them back with the same culture.
        /// </summary>
        private static IEnumerable<XElement> CreatePolygonElementsFromPoints(IEnumerable<PointF> points)
        {
            return points.Select(point => new XElement(
                XmlConstants.Point, 
                new XAttribute(XmlConstants.X, point.X.ToString(CultureInfo.InvariantCulture)),
                new XAttribute(XmlConstants.Y, point.Y.ToString(CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// Parameters are only ever added to the first rule whose name attribute is detection_0. A
        /// ruleEngine without such a rule fails with VapixProtocolException.
        /// </summary>
        private static void AddDetectionRule(XContainer configuration, string name, string value)
        {
            var rule = configuration.Descendants(XmlConstants.Rule).FirstOrDefault(element => element.Attributes(XmlConstants.Name).Any(n => n.Value == XmlConstants.Detection0));
            if (rule == null)
            {
                throw new VapixProtocolException("Unable to find the rule node.");
            }

            rule.Add(CreateParameter(name, value));
        }

        private static XElement CreateParameter(string name, string value)
        {
            return new XElement(
                XmlConstants.Parameter,
                new XAttribute(XmlConstants.Name, name),
                new XAttribute(XmlConstants.Value, value));
        }

        private static void SetEnabledStatusToConfiguration(XElement configuration)
        {
            configuration.SetAttributeValue(XmlConstants.Status, XmlConstants.Enabled);
        }
    }
}
