// Stand-in for the maker's library Telvonex.Vapix: lists, mounts, unmounts and formats a device's disks through HTTP requests to its disks.cgi (XML answers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.Disks
{
    /// <summary>
    /// disks.cgi?action=list (&lt;Disks&gt;&lt;Disk Id Name Group Status FileSystem TotalSize FreeSize Full Locked ReadOnly/&gt;),
    /// capabilities&amp;diskid= (&lt;Capabilities&gt;&lt;FileSystem Name/&gt;), mount, unmount and format&amp;filesystem= (&lt;Done/&gt;).
    /// A refused request is answered 400, which becomes a <see cref="VapixException"/>.
    /// </summary>
    public class DiskClient : IDiskClient
    {
        private const string Path = VapixHttp.CgiRoot + "disks.cgi";

        public async Task<IEnumerable<Disk>> ListDisksAsync(VapixDevice device, CancellationToken ct)
        {
            var document = await GetAsync(device, ct, VapixHttp.Pair("action", "list")).ConfigureAwait(false);
            return document.Root.Elements("Disk").Select(ReadDisk).ToList();
        }

        public Task MountDiskAsync(VapixDevice device, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
            return GetAsync(device, ct, VapixHttp.Pair("action", "mount"), VapixHttp.Pair("diskid", diskId));
        }

        public Task UnmountDiskAsync(VapixDevice device, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
            return GetAsync(device, ct, VapixHttp.Pair("action", "unmount"), VapixHttp.Pair("diskid", diskId));
        }

        public Task FormatDiskAsync(VapixDevice device, string diskId, DiskFileSystem fileSystem, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
            return GetAsync(device, ct, VapixHttp.Pair("action", "format"), VapixHttp.Pair("diskid", diskId),
                VapixHttp.Pair("filesystem", fileSystem.ToString().ToLowerInvariant()));
        }

        public async Task<IList<FileSystemCapabilities>> GetCapabilitiesAsync(VapixDevice device, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
            var document = await GetAsync(device, ct, VapixHttp.Pair("action", "capabilities"), VapixHttp.Pair("diskid", diskId)).ConfigureAwait(false);
            return document.Root.Elements("FileSystem")
                .Select(fileSystem => new FileSystemCapabilities(Enum<DiskFileSystem>((string)fileSystem.Attribute("Name"))))
                .ToList();
        }

        private static Disk ReadDisk(XElement disk)
        {
            return new Disk(
                (string)disk.Attribute("Id"),
                (string)disk.Attribute("Name"),
                (string)disk.Attribute("Group"),
                Enum<DiskConnectionStatus>((string)disk.Attribute("Status")),
                Enum<DiskFileSystem>((string)disk.Attribute("FileSystem")),
                Number((string)disk.Attribute("TotalSize")),
                Number((string)disk.Attribute("FreeSize")),
                (string)disk.Attribute("Full") == "yes",
                (string)disk.Attribute("Locked") == "yes",
                (string)disk.Attribute("ReadOnly") == "yes");
        }

        private static T Enum<T>(string value) where T : struct
        {
            T result;
            return System.Enum.TryParse(value, true, out result) ? result : default(T);
        }

        private static long Number(string value)
        {
            long result;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        private static async Task<XDocument> GetAsync(VapixDevice device, CancellationToken ct, params KeyValuePair<string, string>[] query)
        {
            var text = await VapixHttp.GetTextAsync(device, Path, query, ct).ConfigureAwait(false);
            try
            {
                return XDocument.Parse(text);
            }
            catch (XmlException e)
            {
                throw new VapixProtocolException(device + " sent an unreadable disk answer: " + e.Message, e);
            }
        }
    }
}
