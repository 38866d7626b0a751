using System.Xml.Serialization;

namespace CameraCompanion.Components.Media
{

	using System;

	/// <summary>
	/// The XmlElement names, not the property names, fix the stored XML layout.
	/// </summary>
	[Serializable]
	[XmlRoot("HardwareDecoding")]
	public class HardwareDecodingSerializable
	{
		[XmlElement("Enabled")]
		public bool IsEnabled { get; set; }

		[XmlElement("AdapterId")]
		public uint AdapterId { get; set; }
	}
}
