using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace CameraCompanion.Sites.Import.Private
{
    /// <summary>
    /// Reads a site file as the site file writer writes it: the file version on the first line, then one line per
    /// camera, "address:port;video source;serial number;name". The cameras are read only from a file whose version
    /// the program reads (the same major version as its own); a line that does not hold a camera fails the read.
    /// </summary>
    internal class SiteFileReader : ISiteFileReader
    {
        private readonly ITextReaderService textReaderService;
        private readonly IAccsFileVersion accsFileVersion;

        public SiteFileReader(ITextReaderService textReaderService, IAccsFileVersion accsFileVersion)
        {
            this.textReaderService = textReaderService;
            this.accsFileVersion = accsFileVersion;
        }

        public async Task<SiteInfo> ReadFileAsync(string path)
        {
            Log.Info("Reading site file {0}", path);
            using (var reader = textReaderService.GetTextReader(path))
            {
                var versionLine = await reader.ReadLineAsync().ConfigureAwait(false);
                Version version;
                if (!Version.TryParse((versionLine ?? string.Empty).Trim(), out version))
                {
                    throw new FormatException("The site file has no version: " + versionLine);
                }

                var cameras = new List<ExportCamera>();
                if (version.Major != accsFileVersion.Value.Major)
                {
                    Log.Warn("Site file version {0} cannot be read by this version ({1})", version, accsFileVersion.Value);
                    return new SiteInfo(version, cameras);
                }

                string line;
                while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                {
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        cameras.Add(ReadCamera(line));
                    }
                }

                return new SiteInfo(version, cameras);
            }
        }

        private static ExportCamera ReadCamera(string line)
        {
            var fields = line.Split(new[] { ';' }, 4);
            var portSeparator = fields[0].LastIndexOf(':');
            int port;
            int videoSourceIndex;
            if (fields.Length != 4 || portSeparator <= 0
                || !int.TryParse(fields[0].Substring(portSeparator + 1), NumberStyles.None, CultureInfo.InvariantCulture, out port)
                || !int.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out videoSourceIndex))
            {
                throw new FormatException("Not a camera of a site file: " + line);
            }

            return new ExportCamera(fields[3], fields[0].Substring(0, portSeparator), port, fields[2], videoSourceIndex);
        }
    }
}
