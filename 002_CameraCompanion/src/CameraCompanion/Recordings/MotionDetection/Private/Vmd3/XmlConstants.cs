/*
 * Holds the literal element names, attribute names and values that XmlBuilder, XmlHelper and
 * XmlParser use to read and write VMD 3 rule engine XML, so writing and reading agree on every
 * name. The groups follow the XML: element names, attribute names, the detection rule name, that
 * rule's parameter names, the namedObject names those parameters point to, data type names, and
 * format strings filled with a one-based number.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    /// <summary>
    /// XML element and attribute names and other constants.
    /// </summary>
    internal class XmlConstants
    {
        internal static readonly string Event = "event";
        internal static readonly string NamedObject = "namedObject";
        internal static readonly string NamedObjects = "namedObjects";
        internal static readonly string Parameter = "parameter";
        internal static readonly string Polygon = "polygon";
        internal static readonly string Point = "point";
        internal static readonly string Data = "data";
        internal static readonly string Rule = "rule";
        internal static readonly string RuleEngines = "ruleEngines";
        internal static readonly string RuleEngine = "ruleEngine";
        internal static readonly string AnalyticSource = "analyticSource";
        internal static readonly string Int = "int";

        internal static readonly string Status = "status";
        internal static readonly string KnownTypeName = "knownTypeName";
        internal static readonly string Name = "name";
        internal static readonly string NiceName = "nicename";
        internal static readonly string Value = "value";
        internal static readonly string X = "x";
        internal static readonly string Y = "y";
        internal static readonly string ImageSource = "imageSource";

        /// <summary>
        /// Name of the rule element that receives every detection parameter. The builder throws if
        /// no rule carries this name.
        /// </summary>
        internal static readonly string Detection0 = "detection_0";
        
        /// <summary>
        /// Parameter names on the detection rule. Each one except Channel takes as its value one of
        /// the namedObject names below. ExcludeArea{0} filled with 1 gives ExcludeArea1.
        /// </summary>
        internal static readonly string Time = "Time";
        internal static readonly string Width = "Width";
        internal static readonly string Height = "Height";
        internal static readonly string Duration = "Duration";
        internal static readonly string Distance = "Distance";
        internal static readonly string Channel = "Channel";
        internal static readonly string IncludeArea = "IncludeArea";
        internal static readonly string ExcludeAreaAttributeFormat = "ExcludeArea{0}";

        internal static readonly string DetectionArea = "Detection Area";
        /// <summary>
        /// Also the prefix by which the parser recognises exclude areas: any namedObject whose name
        /// starts with it, compared ordinally, is read as one.
        /// </summary>
        internal static readonly string ExcludeArea = "Exclude Area";
        internal static readonly string ExcludeAreaFormat = "Exclude Area {0}";
        internal static readonly string ObjectDuration = "Object Duration";
        internal static readonly string ObjectWidth = "Object Width";
        internal static readonly string ObjectHeight = "Object Height";
        internal static readonly string TraveledDistance = "Traveled Distance";
        internal static readonly string VisualDuration = "Visual Duration";
        /// <summary>
        /// Values of the knownTypeName attribute on data elements, marking a polygon or an integer
        /// payload.
        /// </summary>
        internal static readonly string GeometryPolygon = "geometry.polygon";
        internal static readonly string CoreInt = "core.int";

        internal static readonly string Enabled = "enabled";
        /// <summary>
        /// Filled with the one-based source number when a default configuration is created; for
        /// example, 1 gives vmd3_video_1.
        /// </summary>
        internal static readonly string EventNameFormat = "vmd3_video_{0}";
        internal static readonly string EventNiceNameFormat = "VMD 3: Video {0}";
    }
}
