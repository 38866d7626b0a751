/*
 * Wraps a TimeSpan for XML storage under a HighQualityTimeout root. The TimeSpan property is left
 * out of the XML, and the value is written as its tick count instead. Both properties read and
 * write the same field, so 30 seconds is stored as 300,000,000.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.LiveView
{
    [Serializable]
    [XmlRoot("HighQualityTimeout")]
    public class HighQualityTimeoutSerializable
    {
        private TimeSpan highQualityTimeout;

        public HighQualityTimeoutSerializable()
        {
        }

        public HighQualityTimeoutSerializable(TimeSpan highQualityTimeout)
        {
            this.highQualityTimeout = highQualityTimeout;
        }

        [XmlIgnore]
        public TimeSpan HighQualityTimeout
        {
            get => highQualityTimeout;
            
            set => highQualityTimeout = value;
        }

        [XmlElement("TimeoutTicks")]
        public long HighQualityTimeoutTicks
        {
            get => highQualityTimeout.Ticks;

            set => highQualityTimeout = new TimeSpan(value);
        }
    }
}
