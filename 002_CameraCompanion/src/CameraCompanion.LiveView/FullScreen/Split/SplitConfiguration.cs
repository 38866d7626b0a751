/*
 * Holds a full-screen split layout for XML storage under a FullScreenSettings root: grid rows,
 * columns and the ids of the cameras shown. The parameterless constructor is for the serializer
 * and leaves CameraIds null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CameraCompanion.Cameras;
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Split
{
    [Serializable]
    [XmlRoot("FullScreenSettings")]
    public class SplitConfiguration
    {
        public SplitConfiguration()
        {
        }

        public SplitConfiguration(IEnumerable<CameraId> cameraIds, int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
            CameraIds = new SerializableList<Guid>();
            
            // Each CameraId is converted by parsing its string form. If that text is not in a Guid
            // format, the Guid constructor throws.
            CameraIds.List.AddRange(cameraIds.Select( id => new Guid(id.ToString())));
        }

        [XmlElement("Rows")]
        public int Rows { get; set; }

        [XmlElement("Columns")]
        public int Columns { get; set; }

        public SerializableList<Guid> CameraIds { get; set; }
    }
}
