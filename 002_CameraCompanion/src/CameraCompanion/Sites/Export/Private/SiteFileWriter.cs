namespace CameraCompanion.Sites.Export.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;

    using CameraCompanion.Sites.Import;

    /// <summary>
    /// The site file writer.
    /// </summary>
    internal class SiteFileWriter : ISiteFileWriter
    {
        // Current file version of exportable site files
        private const string ExpectedVersion = "1.0";

        /// <summary>
        /// The write file async.
        /// </summary>
        /// <param name="cameras">
        /// The cameras.
        /// </param>
        /// <param name="targetStream">
        /// The target stream.
        /// </param>
        /// <returns>
        /// Returns a task.
        /// </returns>
        public Task WriteFileAsync(IEnumerable<ExportCamera> cameras, Stream targetStream)
        {
            Parameter.RequiresNotNull(cameras, "export cameras");
            Parameter.RequiresNotNull(targetStream, "targetStream");

            // The file is built fully in memory first, so if enumerating the cameras throws,
            // nothing has been written to the stream.
            var builder = new StringBuilder();

            // Build content for file
            builder.AppendLine(ExpectedVersion);

            // With no cameras, the file holds only the version line.
            foreach (var camera in cameras)
            {
                builder.AppendLine(GetConfigurationString(camera));
            }

            // Convert string to byte array
            var data = Encoding.UTF8.GetBytes(builder.ToString());

            // The whole payload goes out in one write. The stream is neither flushed nor closed
            // here, so the caller keeps ownership of it.
            return Task.Factory.FromAsync(
                targetStream.BeginWrite,
                targetStream.EndWrite,
                data,
                0,
                data.Length,
                null);
        }

        /// <summary>
        /// Gets the configuration string.
        /// </summary>
        /// <param name="camera">
        /// The camera.
        /// </param>
        /// <returns>
        /// A formatted string.
        /// </returns>
        private static string GetConfigurationString(ExportCamera camera)
        {
            // Invariant culture keeps the numbers free of culture-specific formatting. Example:
            // "host:80;0;SN1;Gate" means address host, port 80, video source 0, serial SN1, name
            // Gate.
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1};{2};{3};{4}", camera.Address, camera.Port, camera.VideoSourceIndex, camera.SerialNumber, camera.Name);
        }
    }
}
