/*
 * Holds the waits between video reconnections in a form the XML serializer can write. Each
 * TimeSpan property is kept only as text: the TimeSpan properties are ignored by the serializer
 * and read and write the string properties, which hold the file's elements.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace CameraCompanion.Media.Video.Private
{
    [Serializable]
    public class ConnectionConfiguration
    {
        /// <summary>
        /// The serializer runs this constructor before reading, so an element missing from the file
        /// keeps these defaults.
        /// </summary>
        public ConnectionConfiguration()
        {
            FirstReconnectionInterval = TimeSpan.FromSeconds(1);
            MaxReconnectionInterval = TimeSpan.FromSeconds(30);
        }

        /// <summary>The wait before the first reconnection after a lost video; each further one waits twice as long.</summary>
        [XmlIgnore]
        public TimeSpan FirstReconnectionInterval
        {
            // The stored text is parsed on each read, so "00:00:30" gives 30 seconds; text that
            // does not parse makes this getter throw.
            get { return TimeSpan.Parse(FirstReconnectionIntervalString, CultureInfo.InvariantCulture); }
            // TimeSpan.ToString() writes the invariant "c" form, so 1 second becomes "00:00:01",
            // which the getter parses back.
            set { FirstReconnectionIntervalString = value.ToString(); }
        }

        [XmlElement("FirstReconnectionInterval")]
        public string FirstReconnectionIntervalString { get; set; }

        /// <summary>The longest wait between reconnections.</summary>
        [XmlIgnore]
        public TimeSpan MaxReconnectionInterval
        {
            get { return TimeSpan.Parse(MaxReconnectionIntervalString, CultureInfo.InvariantCulture); }
            set { MaxReconnectionIntervalString = value.ToString(); }
        }

        [XmlElement("MaxReconnectionInterval")]
        public string MaxReconnectionIntervalString { get; set; }
    }
}
