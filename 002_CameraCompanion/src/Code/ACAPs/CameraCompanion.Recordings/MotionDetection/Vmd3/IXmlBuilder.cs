/*
 * Builds Vmd3 XDocuments whose results must be used. One enables configurations for a given number
 * of video sources; the other applies a Vmd3Configuration at one source index.
 */
using System.Xml.Linq;

using JetBrains.Annotations;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

internal interface IXmlBuilder
{
    [MustUseReturnValue]
    XDocument EnableConfigurationsForAllSources(
        XContainer container,
        int videoSourceCount
    );

    [MustUseReturnValue]
    XDocument UpdateConfiguration(
        XDocument document,
        Vmd3Configuration newConfiguration,
        int videoSourceIndex
    );
}
