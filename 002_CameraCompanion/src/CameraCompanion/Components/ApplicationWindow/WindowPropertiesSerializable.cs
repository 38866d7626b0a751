/*
 * Holds a window's state, position and size in a form the XML serializer writes and reads under a
 * "WindowProperties" root element. A new instance defaults to maximized, with all four coordinates
 * and sizes set to NaN.
 */
namespace CameraCompanion.Common.UI.ConsistentDialogs
{
    using System;
    using System.Xml.Serialization;
    using System.Windows;
    using CameraCompanion.Components.ApplicationWindow;

    [Serializable]
    [XmlRoot("WindowProperties")]
    public class WindowPropertiesSerializable
    {
        public WindowPropertiesSerializable()
        {
            // The state is kept as the converter's text name, so ToWindowState can later read it
            // back; any other text makes that conversion throw.
            State = WindowStateConverter.ToStringFromWindowState(WindowState.Maximized);
            Height = double.NaN;
            Width = double.NaN;
            Left = double.NaN;
            Top = double.NaN;
        }

        [XmlElement("State")]
        public string State { get; set; }

        [XmlElement("Top")]
        public double Top { get; set; }

        [XmlElement("Left")]
        public double Left { get; set; }

        [XmlElement("Height")]
        public double Height { get; set; }

        [XmlElement("Width")]
        public double Width { get; set; }
    }
}
