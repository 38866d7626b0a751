/*
 * Reads the Vmd3Configuration of one video source index from an XDocument; ignoring the returned
 * value is flagged.
 */
using System.Xml.Linq;

using JetBrains.Annotations;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

internal interface IXmlParser
{
    [MustUseReturnValue]
    Vmd3Configuration ParseConfiguration(
        XDocument configurationXml,
        int videoSourceIndex
    );
}
