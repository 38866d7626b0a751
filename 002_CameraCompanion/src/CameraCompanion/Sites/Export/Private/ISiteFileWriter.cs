/*
 * Writes export cameras as a site file to a target stream, asynchronously.
 */
namespace CameraCompanion.Sites.Export.Private
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;

    using Import;

    internal interface ISiteFileWriter
    {
        Task WriteFileAsync(IEnumerable<ExportCamera> cameras, Stream targetStream);
    }
}
