/*
 * Holds pre- and post-buffer durations as integers that XmlSerializer reads and writes under a
 * BufferDurations root element.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Recordings.ActionRules.Private
{
	[Serializable]
	[XmlRoot("BufferDurations")]
	public class BufferDurationsSerializable
	{
		#region Public Properties

		[XmlElement("PreBuffer")]
		public int PreBuffer { get; set; }

		[XmlElement("PostBuffer")]
		public int PostBuffer { get; set; }

		#endregion
	}
}
