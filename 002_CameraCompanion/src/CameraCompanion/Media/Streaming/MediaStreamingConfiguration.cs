/*
 * Holds streaming timeouts and buffering limits that XmlSerializer reads and writes. The timeouts
 * are stored as strings for the XML and exposed as TimeSpan through wrappers that the serializer
 * ignores.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;


namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Defines the XML serialized MediaStreamingConfiguration.
    /// </summary>
    [Serializable, XmlRoot("MediaStreamingConfiguration")]
    public class MediaStreamingConfiguration
    {
        public MediaStreamingConfiguration()
        {
            // Defaults go through the TimeSpan setters, so their strings are set too. Deserialized
            // elements replace them, and elements absent from the XML keep them.
            ConnectTimeout = TimeSpan.FromSeconds(15);
            KeepConnectionTimeout = TimeSpan.FromSeconds(35);
            MaxNumberBufferedFrames = 200;
            MaxRtpSequenceNumberGap = 2500;
        }

        [XmlIgnore]
        public TimeSpan ConnectTimeout
        {
            // The setter writes TimeSpan.ToString(), for example "00:00:15" for 15 seconds, which
            // parses back here. A null or malformed string from the XML throws on read.
            get { return TimeSpan.Parse(ConnectTimeoutString, CultureInfo.InvariantCulture); }
            set { ConnectTimeoutString = value.ToString(); }
        }

        [XmlElement("ConnectTimeout")]
        public String ConnectTimeoutString { get; set; }

        [XmlIgnore]
        public TimeSpan KeepConnectionTimeout
        {
            get { return TimeSpan.Parse(KeepConnectionTimeoutString, CultureInfo.InvariantCulture); }
            set { KeepConnectionTimeoutString = value.ToString(); }
        }

        [XmlElement("KeepConnectionTimeout")]
        public String KeepConnectionTimeoutString { get; set; }

        [XmlElement("MaxNumberBufferedFrames")]
        public int MaxNumberBufferedFrames { get; set; }

        [XmlElement("MaxRtpSequenceNumberGap")]
        public int MaxRtpSequenceNumberGap { get; set; }
    }
}
