namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Provides helper methods for XML operations.
    /// </summary>
    internal static class XmlHelper
    {
        /// <summary>
        /// Returns XML for VMD 3 settings for video source.
        /// </summary>
        /// <param name="configurationXml">VMD 3 XML.</param>
        /// <param name="videoSourceIndex">Video source index.</param>
        /// <returns>XML for VMD 3 settings for video source.</returns>
        internal static XElement GetElementForVideoSourceIndex(XContainer configurationXml, int videoSourceIndex)
        {
            // analyticSource values are 1-based and compared as exact strings, so index 0 matches
            // only "1". The first matching ruleEngine wins, and null is returned when none
            // matches.
            var imageSourceString = (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture);
            return configurationXml.Descendants(XmlConstants.RuleEngine).FirstOrDefault(
                element => element.Descendants(XmlConstants.AnalyticSource).Any(
                    e => e.Attribute(XmlConstants.Value).Value == imageSourceString));
        }
    }
}
