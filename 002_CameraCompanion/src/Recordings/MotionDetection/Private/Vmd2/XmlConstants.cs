namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    /// <summary>
    ///     Strings used when building the XML for VMD 2.
    /// </summary>
    internal class XmlConstants
    {
        /// <summary>
        ///     Named object element.
        /// </summary>
        internal static readonly string NamedObject = "namedObject";

        /// <summary>
        ///     Named objects element.
        /// </summary>
        internal static readonly string NamedObjects = "namedObjects";

        /// <summary>
        ///     Detection area area name.
        /// </summary>
        internal static readonly string DetectionArea = "Detection Area";

        /// <summary>
        ///     Exclude area area name.
        /// </summary>
        internal static readonly string ExcludeArea = "Exclude Area";

        /// <summary>
        ///     Point element.
        /// </summary>
        internal static readonly string Point = "point";

        /// <summary>
        ///     Name.
        /// </summary>
        internal static readonly string Name = "name";

        /// <summary>
        ///     Value.
        /// </summary>
        internal static readonly string Value = "value";

        /// <summary>
        ///     Include.
        /// </summary>
        internal static readonly string Include = "Include";

        /// <summary>
        ///     Exclude
        /// </summary>
        internal static readonly string Exclude = "Exclude";

        /// <summary>
        ///     Polygon element.
        /// </summary>
        internal static readonly string Polygon = "polygon";

        /// <summary>
        ///     Parameter.
        /// </summary>
        internal static readonly string Parameter = "parameter";

        /// <summary>
        ///     Data element.
        /// </summary>
        internal static readonly string Data = "data";

        /// <summary>
        ///     Known type name element
        /// </summary>
        internal static readonly string KnownTypeName = "knownTypeName";

        /// <summary>
        ///     Geometry polygon.
        /// </summary>
        internal static readonly string GeometryPolygon = "geometry.polygon";

        /// <summary>
        ///     Rule element.
        /// </summary>
        internal static readonly string Rule = "rule";

        /// <summary>
        ///     Detection 0.
        /// </summary>
        internal static readonly string Detection0 = "detection_0";

        /// <summary>
        ///     X element.
        /// </summary>
        internal static readonly string X = "x";

        /// <summary>
        ///     Y element.
        /// </summary>
        internal static readonly string Y = "y";
    }
}
