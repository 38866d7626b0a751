/*
 * Reads a Vmd2Configuration from an XDocument; ignoring the returned value is flagged.
 */
using System.Xml.Linq;

using JetBrains.Annotations;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2;

internal interface IXmlParser
{
    [MustUseReturnValue]
    Vmd2Configuration ParseConfiguration(XDocument configurationXml);
}
