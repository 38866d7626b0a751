/*
 * Produces an XDocument from a template XDocument updated with a Vmd2Configuration.
 */
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2;

internal interface IXmlBuilder
{
    XDocument UpdateConfiguration(XDocument template, Vmd2Configuration newConfiguration);
}
